using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using Settings = PRIRATIX.Options;
namespace PRIRATIX
{
    public class PauseMenu : Menu
    {
        public override void Init()
        {
            Audio.PauseAll();
            Audio.StartMusic(Audio.Sounds.MenuMusic);
            base.Init();

            // Leaves the option item's selection untouched if the current camera type is not in
            // the list.
            for (int i = 0; i < Settings.CameraTypeOptions.Length; ++i)
            {
                if (Settings.CameraType == Settings.CameraTypeOptions[i])
                {
                    (GetItemByID(CAMERA_SELECTOR) as OptionMenuItem).SelectedOptionIndex = i;
                }
            }
        }
        
        const int CAMERA_SELECTOR = 1;
        public override void Update()
        {
            // Set on every update, so play stays paused until UnPause clears it.
            GamePlay.Paused = true;
            base.Update();
            if (!this.IsActive())
                return;

            if (Menu.ControllingPad.JustPressedButton(Buttons.Start) ||Menu.ControllingPad.JustPressedButton(Buttons.B))
            {
                OnReturnToGame(null);
            }
        }
        
        public void OnCameraChange(Object blank)
        {
            Settings.CameraType = Settings.CameraTypeOptions[(GetItemByID(CAMERA_SELECTOR) as OptionMenuItem).SelectedOptionIndex];
            // Each option must be a CameraController type that Activator can build with no
            // arguments.
            GamePlay.MainCamera.Controller = (CameraController)Activator.CreateInstance(Settings.CameraType);
        }

        public void OnEditLines(Object blank)
        {
            PRIRATIX.VirtualPad lastPad = PadManager.AllPads.LastPressedPad();
            // Opens the line editor for the home club if the last-pressed pad belongs to the home
            // team, otherwise for the visitors.
            if (GamePlay.Get().HomeTeam.ControlPads.Contains(lastPad))
                SwitchToMenu(new EditLinesMenu(MatchState.HomeClub));
            else
                SwitchToMenu(new EditLinesMenu(MatchState.VisitorClub));
        }
        
        public void OnReturnToGame(Object unused)
        {

            Audio.StopMusic();
            FadeOut();
            // UnPause runs on the real-time scheduler with a delay of 1000 after the fade begins.
            EventScheduler.ScheduleFunctionRealTime(UnPause, null, 1000.0f);

            //Return players back to original lines sets if changed.
            Team t = GamePlay.Get().HomeTeam;
            // Runs twice, first for the home team and then for the visitor team, and flags new
            // textures when a player is swapped back.
            for (int i = 0; i < 2; ++i)
            {
                if (t.Players[0].ClubPlayer != t.Club.GetLine(0)[5])
                {
                    t.Players[0].ClubPlayer = t.Club.GetLine(0)[5];
                    ActorManager.NeedTextures = true;
                }
                t = GamePlay.Get().VisitorTeam;
            }
        }

        public void OnQuit(Object unused)
        {
            DialogBox.OpenYesNo("Are you sure you want to quit?", Quit);
        }
        void Quit(Object answer)
        {
            // Only the exact answer "YES" quits.
            if ((string)answer == "YES")
            {
                FadeOut();
                MatchState.QuitToMenu();
            }
        }

        void UnPause(Object unused)
        {
            GamePlay.Paused = false;
            Audio.ResumePaused();
        }
    }
}
