using System;
using Microsoft.Xna.Framework;
namespace PRIRATIX
{
    public class PostGameMenu: Menu
    {
        //Layout constants
        const int HOME_TEAM_START = 1;
        const int VISIT_TEAM_START = 2;
        const int STATUS_LABEL = 3;
        /*
        //Are we at halftime?
        */
        private bool IsHalfTime = default(bool);
        public PostGameMenu()
        {
        }

        /*
        /// <summary>
        /// Initializes a new instance of the <see cref="PostGameMenu"/> class.
        /// </summary>
        /// <param name="half">if set to <c>true</c> [half].</param>
        /// <returns> </returns>
        */
        public PostGameMenu(bool half)
        {
            IsHalfTime = half;
        }

        /*
        /// <summary>
        /// Called to init the post game menu - This involves reading stats from the GamePlay object
        /// and setting up the label text.
        /// </summary>
        /// <returns> </returns>
        */
        public override void Init()
        {
            Audio.PauseAll();
            Audio.StartMusic(Audio.Sounds.MenuMusic);
            base.Init();

                /* Show a special caption if half time */

            if (IsHalfTime)
                ((GetItemByID(STATUS_LABEL) as Label)).Caption = "HALFTIME";
            else
                ((GetItemByID(STATUS_LABEL) as Label)).Caption = "END OF GAME";

            /* We have just fetched the labels by hand, so grab their starting indicies, these are stable.*/
            Int32 start = MenuObjects.IndexOf(GetItemByID(HOME_TEAM_START));

            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().HomeTeam.Club.Name;
            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().VisitorTeam.Club.Name;

            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().HomeTeam.Score.ToString();
            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().VisitorTeam.Score.ToString();

            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().HomeTeam.Shots.ToString();
            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().VisitorTeam.Shots.ToString();

            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().HomeTeam.Saves.ToString();
            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().VisitorTeam.Saves.ToString();

            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().HomeTeam.BodyChecks.ToString();
            (((MenuObjects[start++])) as Label).Caption = GamePlay.Get().VisitorTeam.BodyChecks.ToString();
        }


        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <returns> </returns>
        public override void Update()
        {
            base.Update();
            GamePlay.Paused = true;

            if (!IsActive())
                return;

            if (ControllingPad.JustPressed(Actions.MENU_BACK) || ControllingPad.JustPressed(Actions.MENU_ACCEPT))
            {
                if (IsHalfTime)
                {
                    Audio.StopMusic();
                    FadeOut();


                    EventScheduler.ScheduleFunctionRealTime(new CallBackFunction(UnPause), null, 1000);
                }

                else
                {

                    if (!PRIRATIX.MatchState.IsExhibition)
                    {

                        SwitchToMenu(new LeagueMenu());

                    }
                    else
                        SwitchToMenu(new MainMenu());


                }
            }
        }


        private void UnPause(Object unused)
        {
            Audio.ResumePaused();
            GamePlay.Paused = false;
        }
    }
}
