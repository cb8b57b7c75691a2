/*
 * Copies the current row of a SQLite data reader onto an object's public properties by matching
 * column names to property names through reflection. The two public entry points differ only in
 * where the target comes from. One fills an `IPlayerData` object supplied by the caller. The other
 * first resolves a new instance of T from a Unity container. Both pass the target to one private
 * routine that reads the column names once, walks the properties, and converts each non-null value
 * based on the property's declared type. The reader must already be positioned on a row before
 * either is called.
 */
using Prism.Ioc;
using System.Data.SQLite;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using TMApp.Models;
using Unity;
using Unity.Resolution;

namespace TMApp.Extentions
{
    public static class DataReaderExtention
    {
        public static IPlayerData? DataReaderConverter(this SQLiteDataReader reader, IPlayerData? playerData)
        {
            // A null target returns null without reading anything from the reader.
            if (playerData != null) return GetData<IPlayerData>(reader, playerData);
            return null;
        }
        public static T? DataReaderConverter<T>(this SQLiteDataReader reader, IUnityContainer container)
        {
            // The container picks the concrete type, and properties are taken from that runtime
            // type, not from T.
            var entity = container.Resolve<T>();
            return GetData<T>(reader, entity);
        }
            
        private static T? GetData<T>(SQLiteDataReader reader, T obj)
        {
            //動的プロパティを取得
            var readerColumns = Enumerable.Range(0, reader?.FieldCount ?? 0).Select(reader.GetName).ToList();
            // Properties with no matching column keep whatever value the caller or container gave
            // them; List.Contains compares names case-sensitively.
            foreach (var info in obj.GetType().GetProperties())
            {
                // 一致した列であればプロパティに値を格納する
                if (readerColumns.Contains(info.Name))
                {
                    //DBの値がNull以外であればプロパティに値を通知
                    if (!DBNull.Value.Equals(reader[info.Name]))
                    {
                        //プロパティの型を取得
                        var pType = info.PropertyType;
                        //コンポネントで指定された型に引数の値を格納
                        if (pType == typeof(string))
                        {
                            // The raw value is stored as is, so a non-string value in such a
                            // column makes SetValue throw.
                            info.SetValue(obj, reader[info.Name]);
                        }
                        else if (pType == typeof(int) || pType == typeof(int?))
                        {
                            var readValue = reader[info.Name];
                            // SQLite integer columns come back boxed as long, so the value is
                            // narrowed to int, for example 3L becomes 3.
                            if (readValue is long l)
                            {
                                info.SetValue(obj, (int)l);
                            }
                            else
                            {
                                // Any other boxed type must already be an int here, or the
                                // unboxing cast throws.
                                info.SetValue(obj, (int)reader[info.Name]);
                            }
                        }
                        else if (pType == typeof(DateTime))
                        {
                            // Dates stored as text are parsed with the current culture, and text
                            // that fails to parse leaves the property unchanged instead of
                            // throwing.
                            if (DateTime.TryParse(reader[info.Name].ToString(), out var dt))
                            {
                                info.SetValue(obj, dt);
                            }
                        }
                        else if (pType == typeof(GameType))
                        {
                            // Enum.ToObject maps the stored number to the member with that
                            // underlying value and accepts numbers that have no named member.
                            info.SetValue(obj, Enum.ToObject(typeof(GameType), reader[info.Name]));
                        }
                        else if (pType == typeof(GameMatchOrderPriority))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(GameMatchOrderPriority), reader[info.Name]));
                        }
                        else if (pType == typeof(UseClassStatus))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(UseClassStatus), reader[info.Name]));
                        }
                        else if (pType == typeof(FreeSpace))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(FreeSpace), reader[info.Name]));
                        }
                        else if (pType == typeof(KikenFlag))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(KikenFlag), reader[info.Name]));
                        }
                        else if (pType == typeof(Result))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(Result), reader[info.Name]));
                        }
                        else if (pType == typeof(GameStatus))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(GameStatus), reader[info.Name]));
                        }
                        else if (pType == typeof(WinFlagType))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(WinFlagType), reader[info.Name]));
                        }
                        else if (pType == typeof(PlayoffStatus))
                        {
                            info.SetValue(obj, Enum.ToObject(typeof(PlayoffStatus), reader[info.Name]));
                        }
                        else if(pType == typeof(bool))
                        {
                            // Convert.ToBoolean treats any nonzero number as true, so 1L gives
                            // true and 0L gives false; property types not matched by any branch
                            // are skipped.
                            info.SetValue(obj, Convert.ToBoolean(reader[info.Name], System.Globalization.CultureInfo.CurrentCulture));
                        }
                    }
                    else
                    {
                        // A NULL date becomes the current local time; for other types, null is
                        // stored, which reflection turns into the type's default, such as 0 for a
                        // plain int.
                        if (info.PropertyType == typeof(System.DateTime))
                        {
                            info.SetValue(obj, DateTime.Now);
                        }
                        else
                        {
                            //DBの値がNullの場合はnullを格納する
                            info.SetValue(obj, null);
                        }
                    }
                }
            }
            // The same instance that was passed in is returned, now filled.
            return obj;
        }
    }
}
