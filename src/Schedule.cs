/*
 * Keeps every match in one flat list in creation order and describes rounds with three parallel
 * lists: start index, match count and description. ScheduleEndRound closes a round as all matches
 * added since the previous round ended. Progress is read from match completion: CurrentRound,
 * RoundDescription and NextUnplayedMatch all look for the first incomplete match. BinaryWrite and
 * BinaryReadFields must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PRIRATIX;

namespace PRIRATIX
{
    public class Schedule
    {
        List<int> m_RoundStartIndex = new List<int>();
        List<int> m_RoundMatchCount = new List<int>();
        List<string> m_RoundDescriptions = new List<string>();
        public int m_NumRounds = 0;
        protected List<Match> m_Matches = new List<Match>();

        /// <summary>
        /// Layout: round count, then start, count and description for each round, then the match
        /// list.
        /// </summary>
        public void BinaryWrite()
        {
            Filer.BinaryWrite(m_NumRounds);
            for (int i = 0; i < m_NumRounds; ++i)
            {
                Filer.BinaryWrite(m_RoundStartIndex[i]);
                Filer.BinaryWrite(m_RoundMatchCount[i]);
                Filer.BinaryWrite(m_RoundDescriptions[i]);
            }

            Filer.BinaryWrite(m_Matches);
        }
        public static Schedule BinaryRead()
        {
            Schedule obj = new Schedule();
            obj.BinaryReadFields();
            return obj;
        }
        private void BinaryReadFields()
        {
            // Reads in the order BinaryWrite wrote; the round lists are rebuilt from the stored
            // count.
            m_NumRounds = Filer.BinaryReadInt();
            m_RoundStartIndex = new List<int>();
            m_RoundMatchCount = new List<int>();
            for (int i = 0; i < m_NumRounds; ++i)
            {
                m_RoundStartIndex.Add(Filer.BinaryReadInt());
                m_RoundMatchCount.Add(Filer.BinaryReadInt());
                m_RoundDescriptions.Add(Filer.BinaryReadString());
            }
            m_Matches = Filer.BinaryReadList<Match>();
        }

        /// <summary>
        /// Passes listCS on to each match's own FixPointers, in list order.
        /// </summary>
        public void FixPointers(List<ClubStats> listCS)
        {
            foreach (Match m in m_Matches)
            {
                m.FixPointers(listCS);
            }
        }
        /// <summary>
        /// Typically called by subclasses such as a round robin, this indicates that a round is complete
        /// and should no longer be tied to the "current" round designation
        /// </summary>
        /// <param name="roundDescription"></param>
        void ScheduleEndRound(string roundDescription)
        {
            // The first round always starts at 0. Later rounds start where the previous one ended;
            // for example a start of 0 with count 4 and 10 matches now gives a round with start 4
            // and count 6.
            if (m_RoundMatchCount.Count == 0)
            {
                m_RoundMatchCount.Add(m_Matches.Count);
                m_RoundStartIndex.Add(0);
            }
            else
            {
                int idx = m_RoundMatchCount.Count - 1;
                int new_index = m_RoundStartIndex[idx] + m_RoundMatchCount[idx];
                m_RoundStartIndex.Add(new_index);
                m_RoundMatchCount.Add(m_Matches.Count - new_index);
            }
            m_RoundDescriptions.Add(roundDescription);
            m_NumRounds = m_RoundMatchCount.Count;
        }
        /// <summary>
        /// Reads pools 0 and 1 only, each needing at least four clubs. Seeds 1 plays 4 and 2 plays
        /// 3 in each pool, using fresh ClubStats that are also added to clubStats. Three matches
        /// with no teams follow, and the last one is flagged as the championship.
        /// </summary>
        public void CreatePlayoffs(Pool[] pools, List<ClubStats> clubStats)
        {
            m_Matches = new List<Match>();
            for (int pool_index = 0; pool_index < 2; pool_index++)
            {
                List<Club> standings = pools[pool_index].GetStandingsAsClubList();
                ClubStats s1 = new ClubStats(standings[0]);
                ClubStats s2 = new ClubStats(standings[1]);
                ClubStats s3 = new ClubStats(standings[2]);
                ClubStats s4 = new ClubStats(standings[3]);
                AddMatch(s1, s4);
                AddMatch(s2, s3);
                clubStats.Add(s1);
                clubStats.Add(s2);
                clubStats.Add(s3);
                clubStats.Add(s4);
            }
            AddMatch(null, null);
            AddMatch(null, null);
            AddMatch(null, null);
            m_Matches[m_Matches.Count - 1].IsChampionship = true;

        }
        /// <summary>
        /// Adds a match to the schedule by selecting 2 club stats
        /// 
        /// Matches are implicitly grouped together by the time they're created, and thus separating out
        /// the rounds happens here
        /// </summary>
        /// <param name="home"></param>
        /// <param name="vis"></param>
        public void AddMatch(ClubStats home, ClubStats vis)
        {
            // The match's number is its position in m_Matches.
            m_Matches.Add(new Match(home, vis, m_Matches.Count));
        }
        public List<Match> GetRoundMatches(int roundNum)
        {
            // roundNum must be below NumRounds, or GetRange throws.
            return m_Matches.GetRange(m_RoundStartIndex[roundNum], m_RoundMatchCount[roundNum]);
        }

        public List<Match> AllMatches
        {
            set { m_Matches = value; }
            get { return m_Matches; }
        }

        /// <summary>
        /// Virtual function to return the max number of rounds.
        /// Used for looping from round to round when setting up saved game stats
        /// </summary>
        /// <returns></returns>
        public virtual int MaxNumRounds
        {
            get { return m_NumRounds; }
        }
        /// <summary>
        /// Completion is judged by the last match alone.
        /// </summary>
        public bool IsComplete()
        {
            if (m_Matches != null)
            {

                if (m_Matches[m_Matches.Count - 1].IsCompleted())
                {
                    return true;
                }
            }
            return false;
        }
        public List<Match> GetClubMatches(Club club)
        {
            List<Match> clubMatches = new List<Match>();
            foreach (Match match in m_Matches)
            {
                if (match.HomeTeam == club || match.VisitorTeam == club)
                {
                    clubMatches.Add(match);
                }
            }
            return clubMatches;
        }
        /// <summary>
        /// Simulates incomplete computer-only matches in order. It stops at the first incomplete
        /// match that has no home team yet or involves a human club.
        /// </summary>
        public void SimulateToNextHumanMatch()
        {

            foreach (Match match in m_Matches)
            {
                if (!match.IsCompleted())
                {
                    if (match.HomeTeam == null)
                        return;

                    if (match.HomeTeam != null && match.HomeTeam.IsHumanControlled)
                        return;

                    if (match.VisitorTeam != null && match.VisitorTeam.IsHumanControlled)
                        return;
                    match.Simulate();

                }
            }
        }
        public Match GetNextHumanControlledMatch()
        {

            foreach (Match match in m_Matches)
            {
                if (!match.IsCompleted())
                {
                    // A match with no home stats yet means later teams are undecided, so the
                    // search ends there with null.
                    if (match.HomeTeamStats == null) return null;
                    if (match.HomeTeam != null && match.HomeTeam.IsHumanControlled)
                        return match;

                    if (match.VisitorTeam != null && match.VisitorTeam.IsHumanControlled)
                        return match;

                }
            }
            return null;
        }
        public int CurrentRound
        {
            get
            {
                // matchNum becomes the index of the first incomplete match, or Count when all are
                // done.
                int matchNum = 0;
                for (matchNum = 0; matchNum < m_Matches.Count; matchNum++)
                {
                    if (!m_Matches[matchNum].m_Completed)
                        break;
                }

                // Returns the first round whose end passes matchNum. Example: starts 0 and 4,
                // counts 4 and 6, first incomplete match 5 gives round 1. When all are complete it
                // falls back to the last round, or -1 when no rounds exist.
                for (int i = 0; i < m_RoundStartIndex.Count; i++)
                {
                    if (matchNum < m_RoundStartIndex[i] + m_RoundMatchCount[i])
                    { return i; }
                }
                return m_RoundDescriptions.Count - 1;
            }
        }
        public string RoundDescription
        {
            get
            {
                int i = CurrentRound;
                if (i >= 0 && i < m_RoundDescriptions.Count)
                {
                    // Within the "Final" round, the name reads "Bronze Medal" until the
                    // second-to-last match is complete.
                    if (m_RoundDescriptions[i] == "Final" && !m_Matches[m_Matches.Count - 2].m_Completed)
                    {
                        return "Bronze Medal";
                    }
                    return m_RoundDescriptions[i];
                }
                return "";
            }
        }

        public int NumRounds
        {
            get { return m_NumRounds; }
        }
        public Match NextUnplayedMatch
        {
            get
            {
                foreach (Match m in m_Matches)
                {
                    if (!m.m_Completed)
                        return m;
                }
                return null;
            }
        }

    }
}
