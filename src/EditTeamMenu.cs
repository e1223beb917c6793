/*
 * Menu for editing one club's name and home and visitor colours, with a 3D preview driven by
 * ActorManager. Four ColorSelector items, a logo picture and a name label are found through the ID
 * constants. SetColorPickers copies the club's colours into the selectors, and UpdateLabels pushes
 * the current name, logo and selector colours to the screen and preview. OnSave writes the
 * selector colours back to the club and runs before every club switch or menu exit. Shoulder and
 * trigger buttons cycle through ClubManager.Clubs, and renaming goes through the asynchronous
 * on-screen keyboard.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SkinnedModel;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace PRIRATIX
{
    public class EditTeamMenu : Menu
    {
        /// <summary>
        /// Item IDs passed to GetItemByID to find this menu's controls.
        /// </summary>
        const int LOGO_PIC = 1;
        const int NAME_LABEL = 2;
        const int COLOR_1_HOME = 3;
        const int COLOR_2_HOME = 4;
        const int COLOR_1_VISIT = 5;
        const int COLOR_2_VISIT = 6;

        Club EditClub;

        public EditTeamMenu()
        {

        }

        public EditTeamMenu(Club club)
        {
            EditClub = club;
        }

        public override void Init()
        {
            base.Init();
            SetColorPickers();
            // Pickers are set before UpdateLabels because it reads their colours into the preview.
            UpdateLabels();

            GamePlay.MainCamera = new Camera(new Vector3(5.0f, 5.0f, 5.0f), Vector3.Zero);

            GamePlay.MainCamera.Controller = new StaticCamera(new Vector3(-1.766287f, 1.066143f, 1.84784f), new Vector3(1.211265f, 2.17374f, -6.380747f), 45.0f);

            ActorManager.InitForMenu();
        }

        void SetColorPickers()
        {
            (GetItemByID(COLOR_1_HOME) as ColorSelector).SetColor(EditClub.HomeColor1, 0);
            (GetItemByID(COLOR_2_HOME) as ColorSelector).SetColor(EditClub.HomeColor2, 1);
            (GetItemByID(COLOR_1_VISIT) as ColorSelector).SetColor(EditClub.VisitorColor1, 2);
            (GetItemByID(COLOR_2_VISIT) as ColorSelector).SetColor(EditClub.VisitorColor2, 3);
        }

        void UpdateLabels()
        {
            // Reloads the logo because a rename can change which logo the name maps to.
            EditClub.LoadLogo();
            (GetItemByID(LOGO_PIC) as PictureMenuItem).ActualTexture = EditClub.LogoTexture;
            (GetItemByID(NAME_LABEL) as Label).Caption = EditClub.Name;
            ReSizePic(GetItemByID(LOGO_PIC) as PictureMenuItem, 420, 420);

            ActorManager.NeedTextureForMenu = true;
            ActorManager.MenuEditLogo = EditClub.LogoTexture;

            // The preview shows visitor colours while a visitor picker is selected and home
            // colours otherwise; it reads the selectors, so unsaved edits are shown.
            if (SelectedObject == GetItemByID(COLOR_1_VISIT) ||
                SelectedObject == GetItemByID(COLOR_2_VISIT))
            {
                ActorManager.MenuEditTeamColor1 = (GetItemByID(COLOR_1_VISIT) as ColorSelector).SelectedColor;
                ActorManager.MenuEditTeamColor2 = (GetItemByID(COLOR_2_VISIT) as ColorSelector).SelectedColor;
            }
            else
            {
                ActorManager.MenuEditTeamColor1 = (GetItemByID(COLOR_1_HOME) as ColorSelector).SelectedColor;
                ActorManager.MenuEditTeamColor2 = (GetItemByID(COLOR_2_HOME) as ColorSelector).SelectedColor;
            }
        }

        public void OnColorChange(object unused)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Without this, picker edits are lost when switching club or menu.
        /// </summary>
        public void OnSave(object unused)
        {
            EditClub.HomeColor1 = (GetItemByID(COLOR_1_HOME) as ColorSelector).SelectedColor;
            EditClub.HomeColor2 = (GetItemByID(COLOR_2_HOME) as ColorSelector).SelectedColor;
            EditClub.VisitorColor1 = (GetItemByID(COLOR_1_VISIT) as ColorSelector).SelectedColor;
            EditClub.VisitorColor2 = (GetItemByID(COLOR_2_VISIT) as ColorSelector).SelectedColor;
        }


        public override void Draw()
        {
            // Menu items draw first; then actors draw with depth testing, opaque ones before
            // alpha-blended transparent ones, and the blend state returns to opaque afterwards.
            EffectPool.UpdateCommonVariables();
            ActorManager.PreDrawForMenu();

            base.Draw();

            Graphics.GFXDevice.DepthStencilState = DepthStencilState.Default;

            ActorManager.Draw();

            Graphics.GFXDevice.BlendState = BlendState.AlphaBlend;

            ActorManager.DrawTransparent();

            Graphics.GFXDevice.BlendState = BlendState.Opaque;
        }

        GUIObject PrevSelectedObject;

        public override void Update()
        {
            // Captured before base.Update so that a selection change made during it is detected
            // and the preview colours are refreshed.
            PrevSelectedObject = SelectedObject;

            base.Update();

            if (!IsActive())
            {
                return;
            }

            if (SelectedObject != PrevSelectedObject)
            {
                UpdateLabels();
            }

            ActorManager.UpdateForMenu();


            GamePlay.MainCamera.Update();

            if (ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                OnBack(null);
            }

            // E.g. with 10 clubs, left from index 0 wraps to 9 and right from 9 wraps to 0;
            // current edits are saved before the switch.
            int clubIndex = IndexOf(EditClub);
            if (ControllingPad.JustPressedButton(Buttons.LeftTrigger) || ControllingPad.JustPressedButton(Buttons.LeftShoulder))
            {
                clubIndex--;

                if (clubIndex < 0)
                {
                    clubIndex = ClubManager.Clubs.Length - 1;
                }

                OnSave(null);
                EditClub = ClubManager.Clubs[clubIndex];
                SetColorPickers();
                UpdateLabels();
            }
            else if (ControllingPad.JustPressedButton(Buttons.RightTrigger) || ControllingPad.JustPressedButton(Buttons.RightShoulder))
            {
                clubIndex++;

                if (clubIndex >= ClubManager.Clubs.Length)
                {
                    clubIndex = 0;
                }

                OnSave(null);
                EditClub = ClubManager.Clubs[clubIndex];
                SetColorPickers();
                UpdateLabels();
            }
        }

        int IndexOf(Club club)
        {
            for (int i = 0; i < ClubManager.Clubs.Length; i++)
            {
                if (club == ClubManager.Clubs[i])
                {
                    return i;
                }
            }

            return -1;
        }

        public void OnChangeName(object unused)
        {
            PlayerIndex index = PlayerIndex.One;

            XBoxPad pad;

            // When input comes from all pads, the keyboard opens for the pad that last pressed a
            // button, falling back to pad 0; the casts assume these are XBoxPad objects.
            if (ControllingPad is AllPads)
            {
                pad = (XBoxPad)((AllPads)ControllingPad).LastPressedPad();

                if (pad == null)
                {
                    pad = (XBoxPad)PadManager.GetPad(0);
                }
            }
            else
            {
                pad = (XBoxPad)ControllingPad;
            }

            index = pad.PlayerIndex;

            // Asynchronous: the dialog opens pre-filled with the current name, and GuideCallback
            // receives the result later.
            Guide.BeginShowKeyboardInput(
                index,
	            "Team Name",
	            "Enter a name for your team",
	            (GetItemByID(NAME_LABEL) as Label).Caption,
	            new AsyncCallback(GuideCallback),
	            null);
        }

        void GuideCallback(IAsyncResult result)
        {
            string name = Guide.EndShowKeyboardInput(result);

            // A null result leaves the club unchanged.
            if (name != null)
            {
                bool acceptedValues = true;

                // Drops characters the default font cannot draw, and i-- rechecks the same index
                // after a removal, e.g. "A#B" becomes "AB" if '#' is missing from the font.
                for (int i = 0; i < name.Length; i++)
                {
                    if (!GameScreen.defaultFont.Characters.Contains(name[i]))
                    {
                        name = name.Remove(i, 1);
                        i--;
                    }
                }

                // A name left empty after filtering is rejected.
                if (name.Length <= 0)
                {
                    acceptedValues = false;
                }

                if (acceptedValues)
                {
                    EditClub.Name = name;
                    (GetItemByID(NAME_LABEL) as Label).Caption = name;
                    UpdateLabels();
                }
            }
        }

        public void OnBack(object unused)
        {
            // Saves before leaving so the edits persist.
            OnSave(null);
            SwitchToMenu(new LeagueMenu());
        }

        public void OnEditRoster(object unused)
        {
            // Saves first, then hands the same club object to the roster editor.
            OnSave(null);
            SwitchToMenu(new EditRosterMenu(EditClub));
        }
    }
}
