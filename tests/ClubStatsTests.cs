/*
 * Checks that reporting one 5 to 3 match between two new clubs updates each club's result stats
 * through the ClubStats wrappers the match holds.
 */
using PRIRATIX;
using Xunit;

namespace GameTests
{
    public class ClubStatsTests
    {
        [Fact]
        public void ReportMatchCountsGamesWinsAndLossesInTheClubsCareerAndSeason()
        {
            Club home = new Club(), visitor = new Club();
            ClubStats homeStats = new ClubStats(home), visitorStats = new ClubStats(visitor);
            Match match = new Match(homeStats, visitorStats, 0);

            match.Report(5, 3);

            // Slots 0, 1 and 2 are expected to read as games, wins and losses: the home club gets
            // 1, 1, 0 in its career slots, and the visitor gets 1, 0, 1 in its season slots.
            Assert.Equal(new[] { 1, 1, 0 }, new[] { home.CareerStats[0], home.CareerStats[1], home.CareerStats[2] });
            Assert.Equal(new[] { 1, 0, 1 }, new[] { visitor.SeasonStats[0], visitor.SeasonStats[1], visitor.SeasonStats[2] });
            // Each result stat has its slot, goals against the last.
            Assert.Equal(0, home.CareerStats[(int)Club.ResultStats.GoalsAgainst] + home.SeasonStats[(int)Club.ResultStats.GoalsAgainst]);
        }
    }
}
