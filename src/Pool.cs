/*
 * Holds the ClubStats of the clubs in one pool and ranks them. GetStandings sorts the stored list
 * in place and returns that same list, so callers see and share the new order. BinaryWrite and
 * BinaryRead save and restore the list through Filer.
 */
using System;
using System.Collections.Generic;
using PRIRATIX;

namespace PRIRATIX
{
    public class Pool
    {
        public void BinaryWrite()
        {
            Filer.BinaryWrite(m_ClubStats);
        }
        public static Pool BinaryRead()
        {
            Pool p = new Pool();
            p.m_ClubStats = Filer.BinaryReadList<ClubStats>();
            return p;
        }
        private List<ClubStats> m_ClubStats = new List<ClubStats>();
        public Pool(List<ClubStats> clubList, int number)
        {
            m_ClubStats = clubList;
        }
        public Pool()
        {
        }
        /// <summary>
        /// Linear search by reference; returns null when the club is not in this pool.
        /// </summary>
        public ClubStats GetClubStats(Club club)
        {
            foreach (ClubStats stats in m_ClubStats)
            {
                if (stats.Club == club)
                {
                    return stats;
                }
            }
            return null;
        }

        public List<ClubStats> GetStandings()
        {

            // Order: more WinDrawPoints first, then higher PointRatio, then a human club ahead of
            // a computer one, then lower Rank. Example: two clubs with 6 points and ratios 1.5 and
            // 1.2 put the 1.5 club first.
            m_ClubStats.Sort(delegate(ClubStats s1, ClubStats s2)
            {
                if (s1.WinDrawPoints != s2.WinDrawPoints)
                {
                    return -s1.WinDrawPoints.CompareTo(s2.WinDrawPoints);
                }
                if (s1.PointRatio != s2.PointRatio)
                {
                    return -s1.PointRatio.CompareTo(s2.PointRatio);
                }
                if (s1.Club.IsHumanControlled && !s2.Club.IsHumanControlled)
                {
                    return -1;
                }
                if (s2.Club.IsHumanControlled && !s1.Club.IsHumanControlled)
                {
                    return 1;
                }
                return s1.Rank.CompareTo(s2.Rank);
            }
            );
            return m_ClubStats;
        }

        /// <summary>
        /// Sorts the pool as a side effect, then copies out only the clubs, in standing order.
        /// </summary>
        public List<Club> GetStandingsAsClubList()
        {
            List<Club> clubList = new List<Club>();
            List<ClubStats> statsList = GetStandings();

            foreach (ClubStats stats in statsList)
            {
                clubList.Add(stats.Club);
            }
            return clubList;
        }
    }
}
