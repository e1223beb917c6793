/*
 * Fills the playoff bracket labels. Each match uses two DoubleLabels in a row, home then visitor,
 * starting at the item with ID ROUND_1_START, and one label follows for the winner. In the
 * playoffs the labels follow the schedule's matches in order. Otherwise seven pairs and the winner
 * label are cleared to blanks and dashes. Update returns to LeagueMenu on back or accept.
 */
namespace PRIRATIX
{
    using System;
    using System.Collections.Generic;

    public class PlayoffMenu : Menu
    {
        
    public override void Init()
    {
        base.Init();
        if (League.IsInPlayoffs)
        {
            List<Match> matches = League.Sched.AllMatches;
            // Relies on MenuObjects holding the labels in bracket order, two per match and then
            // the winner, with enough of them for every match.
            int baseMatchItem = base.MenuObjects.IndexOf(base.GetItemByID(ROUND_1_START));
            for (int i = 0; i < matches.Count; i++)
            {
                DoubleLabel homeLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel visitorLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                // A match without team stats shows no names; one not yet completed shows names and
                // dashes; a completed one shows names and scores.
                if (matches[i].HomeTeamStats == null)
                {
                    homeLabel.CaptionLeft = "";
                    visitorLabel.CaptionLeft = "";
                    homeLabel.CaptionRight = "-";
                    visitorLabel.CaptionRight = "-";
                }
                else if (!matches[i].IsCompleted())
                {
                    // Only the first word of the team name is shown, so "Red Hawks" appears as
                    // "Red".
                    homeLabel.CaptionLeft = matches[i].HomeTeam.Name.Split(new char[] { ' ' })[0];
                    visitorLabel.CaptionLeft = matches[i].VisitorTeam.Name.Split(new char[] { ' ' })[0];
                    homeLabel.CaptionRight = "-";
                    visitorLabel.CaptionRight = "-";
                }
                else
                {
                    homeLabel.CaptionLeft = matches[i].HomeTeam.Name.Split(new char[] { ' ' })[0];
                    visitorLabel.CaptionLeft = matches[i].VisitorTeam.Name.Split(new char[] { ' ' })[0];
                    homeLabel.CaptionRight = matches[i].HomeScore.ToString();
                    visitorLabel.CaptionRight = matches[i].VisitorScore.ToString();
                }
            }
            // The last match in the list is treated as the final and its winner's full name is
            // shown. This needs the schedule to hold at least one match.
            if (matches[matches.Count - 1].IsCompleted())
            {
                (base.MenuObjects[baseMatchItem] as DoubleLabel).CaptionLeft = matches[matches.Count - 1].Winner.Name;
            }
            else
            {
                (base.MenuObjects[baseMatchItem] as DoubleLabel).CaptionLeft = "";
            }
        }
        else
        {
            int baseMatchItem = base.MenuObjects.IndexOf(base.GetItemByID(ROUND_1_START));
            
            // Four pairs and then three make seven matches, so the winner label is the fifteenth
            // label from the start.
            for (int i = 0; i < 4; i++)
            {
                DoubleLabel homeLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel visitorLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                homeLabel.CaptionLeft = "";
                visitorLabel.CaptionLeft = "";
                homeLabel.CaptionRight = "-";
                visitorLabel.CaptionRight = "-";
            }
            for (int i = 0; i < 3; i++)
            {
                DoubleLabel homeLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                DoubleLabel visitorLabel = base.MenuObjects[baseMatchItem++] as DoubleLabel;
                homeLabel.CaptionLeft = "";
                visitorLabel.CaptionLeft = "";
                homeLabel.CaptionRight = "-";
                visitorLabel.CaptionRight = "-";
            }
            DoubleLabel winnerLabel = base.MenuObjects[baseMatchItem] as DoubleLabel;
            winnerLabel.CaptionLeft = "";
        }
    }

    public override void Update()
    {
        base.Update();
        if (this.IsActive())
        {
            if (Menu.ControllingPad.JustPressed(Actions.MENU_BACK) || Menu.ControllingPad.JustPressed(Actions.MENU_ACCEPT))
            {
                base.SwitchToMenu(new LeagueMenu());
            }
        }

    }

    private const int ROUND_1_START = 1;
    private const int ROUND_2_START = 2;
    private const int ROUND_3_START = 3;

    }
}
