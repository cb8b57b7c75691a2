/*
 * Carries the data file name and a start type, which default to empty and "1".
 */
namespace TMApp.Models
{
    public class AppArgs : IAppArgs
    {
        public string DataFileName { get; set; } = "";
        public string StartType { get; set; } = "1";
    }
}
