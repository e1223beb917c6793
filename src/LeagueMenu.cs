/*
 * The league hub screen. Init fills the logo, round description, record and next-game labels from
 * League for the human club. Update runs a save whenever SaveGame.NeedSaving is set, and reports
 * device errors first. The handlers switch to other menus; starting a game sets MatchState from
 * the next human-controlled match.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PRIRATIX
{
    public class LeagueMenu : Menu
    {
        /// <summary>
        /// IDs used with GetItemByID to find the layout's items.
        /// </summary>
        const int LOGO_PIC = 1;
        const int LABEL_1 = 2;
        const int LABEL_2 = 3;
        const int LABEL_3 = 4;

        public override void Init()
        {
            base.Init();
            Club myClub = League.GetHumanClub();

            PictureMenuItem picItem = GetItemByID( LOGO_PIC ) as PictureMenuItem;
            picItem.ActualTexture = myClub.LogoTexture;
            // Keeps the logo's aspect ratio. Sizes are fractions of a 1280 by 720 screen, so the
            // ratio is scaled by 1280/720: a 512 by 256 logo 0.2 wide gets a height of 0.2 * 0.5 *
            // 1.78, about 0.18.
            picItem.Height = picItem.Width * (float)picItem.ActualTexture.Height / (float)picItem.ActualTexture.Width * 1280f / 720f;
            (GetItemByID( LABEL_1 ) as Label).Caption = League.RoundDescription;
            ClubStats stats = League.GetClubStats( myClub );
            // In the playoffs the win-loss figures are labelled as regular-season ones.
            if( League.IsInPlayoffs )
            {
                (GetItemByID( LABEL_2 ) as Label).Caption = "Regular Season: " + stats.Wins + "-" + stats.Losses;
            }
            else
            {
                (GetItemByID( LABEL_2 ) as Label).Caption = "Record: " + stats.Wins + "-" + stats.Losses;
            }
            // With no remaining human-controlled match, the next-game label is blanked.
            Match nextMatch = League.Sched.GetNextHumanControlledMatch();
            if( nextMatch != null )
            {
                // The wording follows home or away: "vs" the visitor when the human club is home,
                // "at" the home club otherwise.
                if( nextMatch.HomeTeam.IsHumanControlled )
                {
                    (GetItemByID( LABEL_3 ) as Label).Caption = "Next Game: vs " + nextMatch.VisitorTeam.Name;
                }
                else
                {
                    (GetItemByID( LABEL_3 ) as Label).Caption = "Next Game: at " + nextMatch.HomeTeam.Name;
                }
            }
            else
            {
                (GetItemByID( LABEL_3 ) as Label).Caption = "";
            }
        }

        private void SaveGameFunc()
        {
            SaveGame.SaveCurrentGame();
        }

        public override void Update()
        {
            base.Update();

            if( !IsActive() )
            {
                return;
            }

            // A device error resets the devices and shows a dialog; it returns before any save is
            // attempted in this update.
            if( SaveGame.HasDeviceError )
            {
                SaveGame.ResetDevices();

                DialogBox.ShowConfirm( "There was an error attempting to save to the selected device. Please ensure your storage device is plugged in.", null );
                return;
            }

            if( SaveGame.NeedSaving )
            {
                // The save runs through LoadingBox, which calls SaveGameFunc.
                LoadingBox.Show( "Saving ....", SaveGameFunc, null );
            }
        }

        public void OnBack( object blank )
        {
            SwitchToMenu( new MainMenu() );
        }

        public void OnPlayoffs( object blank )
        {
            SwitchToMenu( new PlayoffMenu() );
        }

        public void OnStandings( object blank )
        {
            SwitchToMenu( new LeagueStandingsMenu() );
        }

        public void OnStats( object blank )
        {
            SwitchToMenu( new LeagueStatsMenu() );
        }

        public void OnEdit( object blank )
        {
            // Flags a save before editing, so returning here saves the changes.
            SaveGame.NeedSaving = true;
            SwitchToMenu( new EditTeamMenu( League.GetHumanClub() ) );
        }

        public void OnStartGame( object blank )
        {
            if( League.SeasonOver )
            {
                // When the season is over, starts a new one and reopens a fresh LeagueMenu so Init
                // reads the new data.
                League.NewSeason();
                SwitchToMenu( new LeagueMenu() );
                return;
            }

            // GetNextHumanControlledMatch must not return null here, because its teams are read
            // next.
            MatchState.CurrentMatch = League.Sched.GetNextHumanControlledMatch();

            MatchState.HomeClub = MatchState.CurrentMatch.HomeTeam;
            MatchState.VisitorClub = MatchState.CurrentMatch.VisitorTeam;

            SwitchToMenu( new PickSidesMenu() );
        }

    }
}
