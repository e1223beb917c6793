/*
 * Fills the two standings grids when the menu opens, and returns to LeagueMenu on back or accept.
 * Each grid gets a header row with the division name and column titles, then the five clubs of the
 * matching league pool in the order GetStandings returns them. The human-controlled club is drawn
 * on dark red and the other clubs on alternating black and near-black rows.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public class LeagueStandingsMenu : Menu
    {
        private const int GRID_1 = 1;
        private const int GRID_2 = 2;

        private List<GridMenuItem> Grids = new List<GridMenuItem>();

        public override void Init()
        {
            base.Init();

            Grids.Add(GetItemByID(GRID_1) as GridMenuItem);
            Grids.Add(GetItemByID(GRID_2) as GridMenuItem);

            string[] divisions = { "East", "West" };
            int index = 0;
            ShadowOffset = 0.0f;

            foreach (GridMenuItem grid in Grids)
            {
                grid.SetupNewGrid(6, 6);
                grid.SetRowContents(0, divisions[index], "W", "L", "PCT", "GF", "GA");
                // index pairs the first grid with pool 0 and East and the second with pool 1 and
                // West. It is advanced here, after the division name has been read.
                List<ClubStats> standings = League.Pools[index++].GetStandings();
                // Each grid has six rows, a header plus five clubs, so each pool must hold exactly
                // five clubs.
                PRIRATIX.Debug.ErrorHandler.Assert(standings.Count == 5);
                for (int i = 0; i < 5; ++i)
                {
                    ClubStats cs = standings[i];
                    grid.SetRowContents(i + 1, cs.Club.Name, cs.Wins, cs.Losses, cs.WinningPercentageString, cs.GoalsFor, cs.GoalsAgainst);
                    grid.SetRowColor(i + 1, Color.White);
                    if (cs.Club.IsHumanControlled)
                    {
                        grid.SetRowBackColor(i + 1, Color.DarkRed);
                    }
                    else
                    {
                        grid.SetRowBackColor(i + 1, i % 2 == 0 ? Color.Black : new Color(0.1f, 0.1f, 0.1f, 1.0f));
                    }
                }

                grid.SetRowBackColor(0, new Color(62, 62, 62, 255));
                grid.SetFont(GameScreen.bigScreenFont);
                grid.FontScale = 0.45f;
            }
        }

        public override void Update()
        {
            base.Update();

            if (!IsActive())
                return;

            if (ControllingPad.JustPressed(Actions.MENU_BACK) || ControllingPad.JustPressed(Actions.MENU_ACCEPT))
            {
                SwitchToMenu(new LeagueMenu());
            }
        }
    }
}
