/*
 * Holds one fixture between two clubs' season records, with its scores and whether it has been
 * played, and can decide its result by random simulation. Winner, Loser and the matching stats
 * come from the scores only after the match is completed, and a level score means there is no
 * winner. Saving stores clubs by ID, so after BinaryRead the caller must run FixPointers against
 * the real club stats before using the team properties. Simulate picks scorers and assisters from
 * each roster and ends in Report, which hands the finished match to both clubs' stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRATIX.Debug;

//Represent a match between two teams

namespace PRIRATIX
{
  public class Match : IBinarySerializable
  {
    private ClubStats m_HomeTeamStats;
    private ClubStats m_VisitorTeamStats;

    public ClubStats HomeTeamStats
    {
      get { return m_HomeTeamStats; }
      set { m_HomeTeamStats = value; }
    }

    public ClubStats VisitorTeamStats
    {
      get { return m_VisitorTeamStats; }
      set { m_VisitorTeamStats = value; }
    }

    public bool m_Completed;
    public bool IsChampionship = false;

    private ClubStats m_WinnerClubStats;
    private ClubStats m_LoserClubStats;

    /// <summary>
    /// -1 marks scores that have never been set; Reset and Simulate start them at 0 instead.
    /// </summary>
    public int m_HomeScore = -1;
    public int m_VisitorScore = -1;
    public int ID = -1;

    public bool IsPlayoffMatch = false;

    public void BinaryWrite()
    {
      Filer.BinaryWrite(this.ID);
      // A missing club is saved as ID -1, so the reader always finds two team IDs in the stream.
      if (HomeTeam == null)
      {
        Filer.BinaryWrite(-1);
      }
      else
      {
        Filer.BinaryWrite(HomeTeam.ID);
      }

      if (VisitorTeam == null)
      {
        Filer.BinaryWrite(-1);
      }
      else
      {
        Filer.BinaryWrite(VisitorTeam.ID);
      }

      Filer.BinaryWrite(m_Completed);
      Filer.BinaryWrite(m_HomeScore);
      Filer.BinaryWrite(m_VisitorScore);
    }

    public void BinaryRead()
    {
      ID = Filer.BinaryReadInt();

      // These ClubStats hold only the saved club IDs until FixPointers swaps in the real ones.
      m_HomeTeamStats = new ClubStats(Filer.BinaryReadInt());
      m_VisitorTeamStats = new ClubStats(Filer.BinaryReadInt());

      m_Completed = Filer.BinaryReadBool();

      m_HomeScore = Filer.BinaryReadInt();
      m_VisitorScore = Filer.BinaryReadInt();
    }

    //Replaces club references with pointers to actual clubs from passed-in list
    public void FixPointers(List<ClubStats> listCS)
    {
      // The IDs are captured before the fields are cleared, and a side whose ID matches no club in
      // listCS is left null.
      int homeID = m_HomeTeamStats.ID;
      int visitorID = m_VisitorTeamStats.ID;

      m_HomeTeamStats = null;
      m_VisitorTeamStats = null;

      foreach (ClubStats cs in listCS)
      {
        if (homeID == cs.Club.ID) { m_HomeTeamStats = cs; }
        if (visitorID == cs.Club.ID) { m_VisitorTeamStats = cs; }
      }
    }

    public Match(int id)
    {
      ID = id;
    }

    public Match()
    {
    }

    public Match(ClubStats homeTeam, ClubStats visitorTeam, int id)
    {
      ID            = id;
      HomeTeamStats    = homeTeam;
      VisitorTeamStats = visitorTeam;
    }

    public int HomeScore
    {
      get { return m_HomeScore; }
    }

    public int VisitorScore
    {
      get { return m_VisitorScore; }
    }

    public string HomeTeamDescription
    {
      get { return HomeTeam.Name; }
    }

    public string VisitorTeamDescription
    {
      get { return VisitorTeam.Name; }
    }

    public int HomeTeamRank
    {
      get { return HomeTeamStats.Rank; }
    }

    public int VisitorTeamRank
    {
      get { return VisitorTeamStats.Rank; }
    }

    public Club HomeTeam
    {
      get
      {
        if (HomeTeamStats == null) { return null; }
        return HomeTeamStats.Club;
      }
    }

    public Club VisitorTeam
    {
      get
      {
        if (VisitorTeamStats == null) { return null; }
        return VisitorTeamStats.Club;
      }
    }

    public ClubStats WinnerClubStats
    {
      get
      {
        // When there is no winner, because the match is unfinished or drawn, the stored field is
        // returned instead of either side's stats.
        if (Winner == null) { return m_WinnerClubStats; }
        if (Winner == HomeTeam) { return HomeTeamStats; }
        if (Winner == VisitorTeam) { return VisitorTeamStats; }
        return null;
      }
    }

    public ClubStats LoserClubStats
    {
      get
      {
        if (Loser == null) { return m_LoserClubStats; }
        if (Loser == HomeTeam) { return HomeTeamStats; }
        if (Loser == VisitorTeam) { return VisitorTeamStats; }
        return null;
      }
    }

    public Club Winner
    {
      get
      {
        // Scores count only once the match is completed, so the initial -1 values never decide a
        // winner.
        if (!m_Completed) { return null; }
        if (m_HomeScore == m_VisitorScore) { return null; }
        if (m_HomeScore > m_VisitorScore) { return HomeTeam; }
        return VisitorTeam;
      }
    }

    public Club Loser
    {
      get
      {
        if (!m_Completed) { return null; }
        if (m_HomeScore == m_VisitorScore) { return null; }
        if (m_HomeScore < m_VisitorScore) { return HomeTeam; }
        return VisitorTeam;
      }
    }

    public bool IsDraw()
    {
      return m_Completed && (m_VisitorScore == m_HomeScore);
    }

    public bool IsCompleted()
    {
      return m_Completed;
    }

    public void Reset()
    {
      m_Completed   = false;
      m_HomeScore      = 0;
      m_VisitorScore   = 0;
    }

    public void Simulate()
    {
      //This is a hack to make strong teams more dominant.
      //The higher a team's rating the more massive the hack becomes
      //Check out the graph of x vs x^3 for two values of x... 
      //amazing
      float homeRating = HomeTeam.OverallRating;
      float visitorRating = VisitorTeam.OverallRating;
      m_HomeScore = 0;
      m_VisitorScore = 0;
      // Cubing widens the gap between ratings. At 80 and 60, the home side takes each goal with
      // chance 512000 / 728000, about 0.70, where the plain ratio would give 80 / 140, about 0.57.
      homeRating = homeRating * homeRating * homeRating;
      visitorRating = visitorRating * visitorRating * visitorRating;

      //make a masteer list of skills for home and visitor
      var homeSkills = new List<ClubPlayer>();
      homeSkills.AddRange(HomeTeam.Players);
      // The roster is sorted best average skill first because UpdateStats favours low indexes when
      // picking who scored.
      homeSkills.Sort(delegate(ClubPlayer b, ClubPlayer a)
      {
        return a.GetAverageSkill().CompareTo(b.GetAverageSkill()); 
      });

      var visitorSkills = new List<ClubPlayer>();
      visitorSkills.AddRange(VisitorTeam.Players);
      visitorSkills.Sort(delegate(ClubPlayer b, ClubPlayer a)
      {
        return a.GetAverageSkill().CompareTo(b.GetAverageSkill());
      });

      // Each of the 5 × QuarterLength goals goes to one side with probability proportional to its
      // cubed rating, so the total is fixed and only the split varies.
      for (int i = 0; i < 5 * Options.QuarterLength; i++)
      {
        if (PRIRATIXMath.RandomFloat(0, homeRating + visitorRating) < homeRating)
        {
          m_HomeScore++;
          UpdateStats(homeSkills);
        }
        else
        {
          m_VisitorScore++;
          UpdateStats(visitorSkills);
        }
      }

      
      // A draw is broken by an extra home goal, so a simulated match always has a winner.
      if (m_VisitorScore == m_HomeScore)
      {
        m_HomeScore++;
        UpdateStats(homeSkills);
      }

      ErrorHandler.Assert(m_HomeScore != m_VisitorScore);
      Report(m_HomeScore, m_VisitorScore);
    }

    public void UpdateStats(List<ClubPlayer> list)
    {
      // Keeping the minimum of eleven draws pushes the scorer toward the start of the sorted list,
      // where the strongest players are.
      int index = PRIRATIXMath.RandomInt(0, list.Count - 1);
      for (int i = 0; i < 10; i++)
      {
        index = Math.Min(index, PRIRATIXMath.RandomInt(0, list.Count - 1));
      }

      list[index].SeasonStats.Goals++;

      //assist is basically the same thing with less selection stringency
      int index2 = PRIRATIXMath.RandomInt(0, list.Count - 2);
      for (int i = 0; i < 10; i++)
      {
        index2 = Math.Min(index2, PRIRATIXMath.RandomInt(0, list.Count - 2));
      }

      // The assist range stops one short of the scorer's, so stepping past the scorer's index
      // still stays inside the list and the assister always differs from the scorer.
      if (index2 == index) { index2++; }
      list[index2].SeasonStats.Assists++;
    }

    public void Report(int Homescore, int visitorScore)
    {
      // Completion and scores are set before the clubs are told, so ReportMatch sees the final
      // Winner and Loser.
      m_Completed = true;
      m_HomeScore = Homescore;
      m_VisitorScore = visitorScore;
      HomeTeamStats.ReportMatch(this, IsPlayoffMatch);
      VisitorTeamStats.ReportMatch(this, IsPlayoffMatch);
    }
  }
}
