/*
 * Shows a ten-row table of the league's top players, ranked by goals, assists or points, across
 * every pool or just one. Init finds the grid, lays out a header row and ten yellow data rows, and
 * fills them through UpdateGrid. OnTermChange refills the rows whenever a choice changes, reading
 * the current indexes straight from the category and scope option items. Pressing back returns to
 * LeagueMenu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
  public class LeagueStatsMenu : Menu
  {
    /// <summary>
    /// IDs passed to GetItemByID to find the category option item, the scope option item and the
    /// grid among this menu's items.
    /// </summary>
    private const int CATEGORY_LABEL = 3;
    private const int SCOPE_LABEL = 4;
    private const int GRID = 5;

    private GridMenuItem Grid;

    public override void Init()
    {
      base.Init();
      Grid = GetItemByID(GRID) as GridMenuItem;

      // Eleven rows, with the header at row 0 and rows 1 to 10 for players, by five columns that
      // match the header below.
      Grid.SetupNewGrid(11, 5);
      Grid.SetRowContents(0, new object[]
      { 
        "Name",
        "Team",
        "Goals",
        "Assists",
        "Points",
      });


      Grid.SetFont(GameScreen.defaultFont);
      // Column 0, the name, keeps its default alignment, while the team column and the three stat
      // columns are centred.
      for (int i = 1; i < 5; i++)
      {
        Grid.SetColumnAlignment(i, GUIObject.AlignmentType.Center);
      }

      for (int i = 1; i < 11; i++)
      {
        Grid.SetRowColor(i, Color.Yellow);
      }


      UpdateGrid();
    }

    private void UpdateGrid()
    {
      List<ClubPlayer> allPlayers = new List<ClubPlayer>();
      int scope = (GetItemByID(SCOPE_LABEL) as OptionMenuItem).SelectedOptionIndex;
      // Every player's Club is set first, across all pools whatever the scope, so the team short
      // name shown in the grid is always filled in.
      foreach (Pool pool in League.Pools)
      {
        foreach (Club club in pool.GetStandingsAsClubList())
        {
          foreach (ClubPlayer player in club.Players)
          {
            player.Club = club;
          }
        }
      }

      // Scope 0 gathers every pool, 1 only the first pool, and any other value the second pool.
      if (scope == 0)
      {
        foreach (Pool pool in League.Pools)
        {
          foreach (Club club in pool.GetStandingsAsClubList())
          {
            allPlayers.AddRange(club.Players);
          }
        }
      }
      else if (scope == 1)
      {
        foreach (Club club in League.Pools[0].GetStandingsAsClubList())
        {
          allPlayers.AddRange(club.Players);
        }
      }
      else 
      {
        foreach (Club club in League.Pools[1].GetStandingsAsClubList())
        {
          allPlayers.AddRange(club.Players);
        }
      }

      int category = (GetItemByID(CATEGORY_LABEL) as OptionMenuItem).SelectedOptionIndex;
      if (category == 0)
      {
        // The parameters are named in reverse, so each comparison puts larger totals first and the
        // ranking is descending.
        allPlayers.Sort(delegate(ClubPlayer b, ClubPlayer a)
        {
          return a.SeasonStats.Goals.CompareTo(b.SeasonStats.Goals);
        });
      }
      else if (category == 1)
      {
        allPlayers.Sort(delegate(ClubPlayer b, ClubPlayer a)
        {
          return a.SeasonStats.Assists.CompareTo(b.SeasonStats.Assists);
        });
      }
      else if (category == 2)
      {
        allPlayers.Sort(delegate(ClubPlayer b, ClubPlayer a)
        {
          return a.SeasonStats.Points.CompareTo(b.SeasonStats.Points);
        });
      }

      // Only the first ten players after sorting are shown, one per data row, starting below the
      // header.
      for (int i = 0; i < 10; i++)
      {
        Grid.SetRowContents(i + 1, new object[]
        {
          allPlayers[i].FullName,
          allPlayers[i].Club.ShortName,
          allPlayers[i].SeasonStats.Goals,
          allPlayers[i].SeasonStats.Assists,
          allPlayers[i].SeasonStats.Points,
        });
      }
    }

    public void OnTermChange(object unused)
    {
      UpdateGrid();
    }

    public override void Update()
    {
      base.Update();

      if (!IsActive()) { return; }

      if (ControllingPad.JustPressed(Actions.MENU_BACK))
      {
        OnBack();
      }
    }

    public void OnBack()
    {
      SwitchToMenu(new LeagueMenu());
    }
  }
}
