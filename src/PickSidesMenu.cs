using System;

namespace PRIRATIX
{
    /// <summary>
    /// allows the selection of which team will be put on either home or visitor side
    /// once the pad has readied, move on to the option menu
    /// </summary>
    public class PickSidesMenu : Menu
    {
        #region Class Constants

        const int PAD_1_START = 1;
        const int HOME_LABEL = 2;
        const int HOME_PIC = 3;
        const int VISIT_LABEL = 4;
        const int VISIT_PIC = 5;

        #endregion
        #region PadMovements

        int[] PadPos = new int[4];

        bool[] PadReady = new bool[4];

        #endregion
        #region Public Class Methods

        /// <summary>
        /// Upon activation of this menu screen, sees if we're coming in with assumptions
        /// </summary>
        public override void Init()
        {
            base.Init();

            int i;

            for (i = 0; i < 4; i++)
            {
                PadReady[i] = false;
                PadPos[i] = 0;
            }

            ((Label)GetItemByID(HOME_LABEL)).Caption = MatchState.HomeClub.Name;
            ((Label)GetItemByID(VISIT_LABEL)).Caption = MatchState.VisitorClub.Name;

            PictureMenuItem pic = (PictureMenuItem)GetItemByID(HOME_PIC);
            pic.ActualTexture = MatchState.HomeClub.LogoTexture;
            pic.Height = pic.Width * ((float)pic.ActualTexture.Height / (float)pic.ActualTexture.Width) * (1280f / 720f);

            pic = (PictureMenuItem)GetItemByID(VISIT_PIC);
            pic.ActualTexture = MatchState.VisitorClub.LogoTexture;
            pic.Height = pic.Width * ((float)pic.ActualTexture.Height / (float)pic.ActualTexture.Width) * (1280f / 720f);
        }

        /// <summary>
        /// reads the D-pad pushes of the owner of the menu, if that player readies up on their team of choice, move to the result screen
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (!IsActive()) return;

            bool canMove = true;
            bool atLeastOneReady = false;

            int start = MenuObjects.IndexOf(GetItemByID(PAD_1_START));

            for (int i = 0; i < 4; i++)
            {
                VirtualPad pad = PadManager.GetPad(i);

                if (pad == null || !pad.IsConnected)
                {
                    PadPos[i] = 0;
                    PadReady[i] = false;
                    MenuObjects[start + i].Position.X = .5f + PadPos[i] * .2f;
                    continue;
                }

                //a readied pad can't change sides
                if (PadReady[i] == false)
                {
                    if (pad.JustPressed(Actions.MENU_RIGHT))
                    {
                        if (PadPos[i] < 1)
                        {
                            PadPos[i]++;
                        }
                    }

                    if (pad.JustPressed(Actions.MENU_LEFT))
                    {
                        if (PadPos[i] > -1)
                        {
                            PadPos[i]--;
                        }
                    }
                }

                //press A on an actual team, and then pad will be ready
                if (pad.JustPressed(Actions.MENU_ACCEPT) == true)
                {
                    if (PadPos[i] != 0)
                    {
                        PadReady[i] = true;
                    }
                }

                //press B to back out --> this will stop readys, or move back to last menu screen
                if (pad.JustPressed(Actions.MENU_BACK) == true)
                {
                    if (PadReady[i])
                    {
                        PadReady[i] = false;
                    }
                    else
                    {
                        if (MatchState.CurrentMatch != null)
                        {
                            SwitchToMenu(new LeagueMenu());
                        }
                        else
                        {
                            SwitchToMenu(new PickTeamsMenu());
                        }
                    }
                }

                //any one pressing ready triggers a check to move on
                if (PadReady[i])
                {
                    atLeastOneReady = true;
                }

                if (PadPos[i] != 0 && PadReady[i] == false)
                {
                    //if one pad doesn't have a visible position on a team, we can't progress
                    canMove = false;
                }

                MenuObjects[start + i].Position.X = .5f + PadPos[i] * .2f;
            }

            if (atLeastOneReady)
            {
                if (canMove)
                {
                    SwitchToMenu(new OptionsMenu());

                    MatchState.HomePads.Clear();
                    MatchState.VisitorPads.Clear();

                    for (int i = 0; i < 4; i++)
                    {
                        if (PadPos[i] < 0)
                        {
                            MatchState.HomePads.Add(PadManager.GetPad(i));
                        }

                        if (PadPos[i] > 0)
                        {
                            MatchState.VisitorPads.Add(PadManager.GetPad(i));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
