/*
 * Parses one brace item taken from a template cell comment into a property type, a border side, a
 * slot index and range addresses. The item is comma-separated, and its first field names the type.
 * PlayerName, HomeName, GameNo and Point take "Name,index". The three Line types take
 * "Name,side,index,to" or "Name,side,index,from,to". Any other known name reads no further fields.
 * GetRangeStr later joins the addresses into a range string, falling back to the edited cell when
 * no from address was given.
 */
using System;
using System.Collections.Generic;

namespace TMApp.Models
{
    public class TmExcelProperty : ITmExcelProperty
    {
        /// <summary>
        /// The default string comparer is case-sensitive, so names must match exactly.
        /// </summary>
        private readonly Dictionary<string, TmExcelPropertyType> dicPropertyType = new()
        {
            { "SetArea", TmExcelPropertyType.SetArea },
            { "GameName", TmExcelPropertyType.GameName },
            { "Kaisaibi", TmExcelPropertyType.Kaisaibi },
            { "HoleName", TmExcelPropertyType.HoleName },
            { "Kumi", TmExcelPropertyType.Kumi },
            { "PlayerName", TmExcelPropertyType.PlayerName },
            { "HomeName", TmExcelPropertyType.HomeName },
            { "LineBoxNext", TmExcelPropertyType.LineBoxNext },
            { "LineBoxResult", TmExcelPropertyType.LineBoxResult },
            { "LineGameResult", TmExcelPropertyType.LineGameResult },
            { "GameNo", TmExcelPropertyType.GameNo },
            { "Point", TmExcelPropertyType.Point },
        };
        /// <summary>
        /// The side letters stand for the top, right, bottom and left border of the range.
        /// </summary>
        private readonly Dictionary<string, TmExcelPropertyPositionType>  dicPositionType = new()
        {
            { "T", TmExcelPropertyPositionType.T },
            { "R", TmExcelPropertyPositionType.R },
            { "B", TmExcelPropertyPositionType.B },
            { "L", TmExcelPropertyPositionType.L },
        };

        public TmExcelPropertyType PropertyType { get; set; }
        public TmExcelPropertyPositionType Position { get; set; }
        public int Index { get; set; }
        public string ToAddress { get; set; }
        public string FromAddress { get; set; }

        /// <summary>
        /// 受け取ったアドレスをfromAddressとしてセル領域文字列を返す。
        /// </summary>
        /// <param name="fromAddress"></param>
        /// <returns></returns>
        public string GetRangeStr(string fromAddress) => $"{FromAddress ?? fromAddress}:{ToAddress}";
        public void SetProperty(string property)
        {
            string[] arrayProperty = property.Split(',');
            // An unknown name throws KeyNotFoundException, a missing field throws
            // IndexOutOfRangeException, and a non-numeric index throws FormatException from
            // int.Parse.
            PropertyType = dicPropertyType[arrayProperty[0]];
            switch (PropertyType)
            {
                case TmExcelPropertyType.PlayerName:
                    Index = int.Parse(arrayProperty[1]);
                    break;
                case TmExcelPropertyType.HomeName:
                    Index = int.Parse(arrayProperty[1]);
                    break;
                case TmExcelPropertyType.LineBoxNext:
                    Position =dicPositionType[ arrayProperty[1]];
                    Index = int.Parse(arrayProperty[2]);
                    // For example, "LineBoxNext,R,1,E5" has four fields, so only ToAddress is set
                    // and FromAddress keeps its prior value. On a new instance that value is null,
                    // so the range starts at the edited cell.
                    if (arrayProperty.Length > 4)
                    {
                        FromAddress = arrayProperty[3];
                        ToAddress = arrayProperty[4];
                    }
                    else
                    {
                        ToAddress = arrayProperty[3];
                    }
                    break;
                case TmExcelPropertyType.LineBoxResult:
                    Position = dicPositionType[arrayProperty[1]];
                    Index = int.Parse(arrayProperty[2]);
                    // With five fields, such as "LineBoxResult,B,2,C8,D10", both addresses are set
                    // and the range is C8:D10 wherever the comment sits.
                    if (arrayProperty.Length > 4)
                    {
                        FromAddress = arrayProperty[3];
                        ToAddress = arrayProperty[4];
                    }
                    else
                    {
                        ToAddress = arrayProperty[3];
                    }
                    break;
                case TmExcelPropertyType.LineGameResult:
                    Position = dicPositionType[arrayProperty[1]];
                    Index = int.Parse(arrayProperty[2]);
                    // Same from/to handling as the other line types; only the result list that
                    // EditCell reads for this type differs.
                    if (arrayProperty.Length>4)
                    {
                        FromAddress = arrayProperty[3];
                        ToAddress = arrayProperty[4];
                    }
                    else
                    {
                        ToAddress = arrayProperty[3];
                    }
                    break;
                case TmExcelPropertyType.GameNo:
                    Index = int.Parse(arrayProperty[1]);
                    break;
                case TmExcelPropertyType.Point:
                    Index = int.Parse(arrayProperty[1]);
                    break;
                // SetArea, GameName, Kaisaibi, HoleName and Kumi carry no further fields here, so
                // Index and Position keep their current values.
                default:
                    break;
            }



        }

    }
}
