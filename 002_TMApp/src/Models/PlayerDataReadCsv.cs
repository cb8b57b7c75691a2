/*
 * Carries seven settable string properties and nothing else; it does no parsing, checking or
 * defaulting, so each property stays null until assigned.
 */
namespace TMApp.Models
{
    public class PlayerDataReadCsv
    {
        public string HomeName { get; set; }
        public string HomeNameKana { get; set; }
        public string KanjiSei { get; set; }
        public string KanjiMei { get; set; }
        public string KanaSei { get; set; }
        public string KanaMei { get; set; }
        public string PlayerLank { get; set; }

    }
}
