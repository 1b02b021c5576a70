/*
 * Describes a competition banner: its id, a status string and an optional end date.
 */
using System;

namespace CustomerApp.Models.Dashboard
{
    public class Competition
    {
        public int CompetitionId { get; set; }
        public string BannerStatus { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
