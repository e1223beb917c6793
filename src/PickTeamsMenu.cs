/*
 * A team picker with two stages, home then visitor. Left and right cycle the current stage's club
 * through ClubManager.Clubs with wraparound. Accept advances or commits, and back steps back or
 * leaves. The picks live in a static array, so they persist between menu instances. In one-team
 * mode the visitor items are hidden, the home pick is centred, and accept marks that club
 * human-controlled and opens the LeagueMenu.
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
    public class PickTeamsMenu : Menu
    {
        enum StageType
        {
            PickHome,
            PickVisitor,
        }

        /// <summary>
        /// PickHome edits Clubs[0] and PickVisitor edits Clubs[1].
        /// </summary>
        private StageType Stage = StageType.PickHome;


        const int HOME_LABEL = 1;
        const int VISITOR_LABEL = 2;
        const int HOME_PIC = 3;
        const int VISITOR_PIC = 4;
        const int ARROW_1 = 5;
        const int ARROW_2 = 6;
        const int TITLE_LABEL_1 = 7;
        const int TITLE_LABEL_2 = 8;

        /// <summary>
        /// Static, so picks carry over the next time the menu opens. Index 0 is home and 1 is
        /// visitor.
        /// </summary>
        public static Club[] Clubs = new Club[2];

        public static Club HomeClub
        {
            get { return Clubs[0]; }
            set { Clubs[0] = value; }
        }

        public static Club VisitorClub
        {
            get { return Clubs[1]; }
            set { Clubs[1] = value; }
        }

        bool OneTeamOnly = false;

        /// <summary>
        /// The default constructor picks both teams.
        /// </summary>
        public PickTeamsMenu() : this (false) { }

        public PickTeamsMenu( bool oneTeam )
        {
            OneTeamOnly = oneTeam;
        }

        public override void Init()
        {
            base.Init();
            if( OneTeamOnly )
            {
                // One-team mode clears the home pick so the defaults below are applied again.
                HomeClub = null;
            }
            if( HomeClub == null )
            {
                // Defaults to clubs 0 and 5, which requires at least six clubs.
                HomeClub = ClubManager.Clubs[0];
                VisitorClub = ClubManager.Clubs[5];
            }
            UpdateClubs();

            if( OneTeamOnly )
            {
                GetItemByID( VISITOR_PIC ).Hide();
                GetItemByID( VISITOR_LABEL ).Hide();
                // The offset is measured before the picture moves, so the arrows shift by the same
                // amount and stay beside it.
                float offsetNeeded = 0.5f - GetItemByID( HOME_PIC ).Position.X;
                //Center
                GetItemByID( HOME_PIC ).Position.X = 0.5f;
                GetItemByID( HOME_LABEL ).Position.X = 0.5f;

                GetItemByID( ARROW_1 ).Position.X += offsetNeeded;
                GetItemByID( ARROW_2 ).Position.X += offsetNeeded;

                GetItemByID( TITLE_LABEL_1 ).Hide();
                GetItemByID( TITLE_LABEL_2 ).Hide();
            }
        }

        void UpdateClubs()
        {
            ((GetItemByID( HOME_LABEL ) as Label)).Caption = HomeClub.Name;
            (GetItemByID( VISITOR_LABEL ) as Label).Caption = VisitorClub.Name;

            // Both pictures are refreshed even in one-team mode, where the visitor one is hidden.
            var pic = GetItemByID( HOME_PIC ) as PictureMenuItem;
            pic.ActualTexture = HomeClub.LogoTexture;
            ReSizePic( pic, 512, 300 );

            pic = GetItemByID( VISITOR_PIC ) as PictureMenuItem;
            pic.ActualTexture = VisitorClub.LogoTexture;
            ReSizePic( pic, 512, 300 );
        }

        public override void Update()
        {
            base.Update();

            if( !IsActive() )
            {
                return;
            }

            if( ControllingPad.JustPressed( Actions.MENU_ACCEPT ) )
            {
                if( Stage == PickTeamsMenu.StageType.PickVisitor )
                {
                    // Only the visitor stage commits both picks to MatchState.
                    SwitchToMenu( new PickSidesMenu() );
                    MatchState.HomeClub = HomeClub;
                    MatchState.VisitorClub = VisitorClub;

                    return;
                }
                if( OneTeamOnly )
                {
                    // In one-team mode, accepting at the home stage finishes: the club is flagged
                    // human-controlled and a save is requested.
                    HomeClub.IsHumanControlled = true;
                    SaveGame.NeedSaving = true;
                    SwitchToMenu( new LeagueMenu() );
                    return;
                }
                Stage = StageType.PickVisitor;
                // Moves the arrows 0.525 to the right, onto the visitor. Back moves them by the
                // same amount.
                GetItemByID( ARROW_1 ).Position.X += 0.525f;
                GetItemByID( ARROW_2 ).Position.X += 0.525f;

                return;
            }

            if( ControllingPad.JustPressed( Actions.MENU_BACK ) )
            {
                if( Stage == PickTeamsMenu.StageType.PickVisitor )
                {
                    Stage = PickTeamsMenu.StageType.PickHome;
                    GetItemByID( ARROW_1 ).Position.X -= 0.525f;
                    GetItemByID( ARROW_2 ).Position.X -= 0.525f;
                    return;
                }
                SwitchToMenu( new MainMenu() );

                return;
            }

            if( ControllingPad.JustPressed( Actions.MENU_LEFT ) )
            {
                int idx = (Stage == StageType.PickHome) ? 0 : 1;
                // IndexOf gives -1 for a club not in the list. Left then gives Length - 2 and
                // right gives 0.
                int teamIdx = IndexOf( Clubs[idx] );
                teamIdx--;
                // Stepping left from 0 gives -1, which wraps to Length - 1.
                if( teamIdx < 0 )
                    teamIdx += ClubManager.Clubs.Length;
                Clubs[idx] = ClubManager.Clubs[teamIdx];

                UpdateClubs();
            }
            else if( ControllingPad.JustPressed( Actions.MENU_RIGHT ) )
            {
                int idx = (Stage == StageType.PickHome) ? 0 : 1;
                int teamIdx = IndexOf( Clubs[idx] );
                teamIdx++;
                // Stepping right from the last index wraps to 0.
                teamIdx %= ClubManager.Clubs.Length;
                Clubs[idx] = ClubManager.Clubs[teamIdx];

                UpdateClubs();
            }
        }

        int IndexOf( Club club )
        {
            for( int i = 0; i < ClubManager.Clubs.Length; i++ )
            {
                // Returns the first index whose entry equals the club by ==, or -1 when none does.
                if( club == ClubManager.Clubs[i] )
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
