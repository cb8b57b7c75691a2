/*
 * Pairs a team number with a team name, with no logic or checks.
 */
namespace TMApp.Models
{
    public class TeamData
    {
        public int TeamNumber { get; set; }
        public string TeamName { get; set; }
    }
}
