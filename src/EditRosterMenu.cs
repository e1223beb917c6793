/*
 * Menu screen that edits the players of one club one at a time. Init picks the first player and
 * fills the labels, and UpdateLabels copies that player's names, number and skills into a run of
 * consecutive DoubleLabel items starting at the SKILL_EDIT_START item. Each Update lets the
 * triggers cycle players and the left/right actions step the selected number or skill within 0 to
 * 99, writing the change straight into the player. Names are edited through the system keyboard,
 * whose callback filters the text; back returns to EditTeamMenu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class EditRosterMenu : Menu
    {
        /// <summary>
        /// IDs looked up with GetItemByID; they must match the IDs the menu's items carry.
        /// </summary>
        private const int NAME_LABEL = 2;
        private const int SKILL_EDIT_START = 3;
        private const int PLAYER_NUMBER = 4;
        private const int PLAYER_OVERALL_RATING = 5;
        private const int LOGO = 6;
        private const int ARROWS = 7;
        private const int SKIN = 8;

        ClubPlayer EditPlayer;
        Club EditClub;

        public EditRosterMenu() { }
        /// <summary>
        /// Init reads EditClub.Players[0], so this constructor, with a club holding at least one
        /// player, must be used before Init.
        /// </summary>
        public EditRosterMenu(Club club)
        {
            EditClub = club;
        }
        public override void Init()
        {
            base.Init();

            EditPlayer = EditClub.Players[0];
            (GetItemByID(LOGO) as PictureMenuItem).ActualTexture = EditClub.LogoTexture;
            ReSizePic(GetItemByID(LOGO) as PictureMenuItem, 256, 256);

            (GetItemByID(SKIN) as ColorSelector).m_Options = new Color[] { new Color(211, 162, 146), new Color(49, 15, 3) };

            // Skin selector option 0 is the lighter color and option 1 the darker; OnChangeColor
            // and UpdateLabels both map index 1 to IsDarkSkinned.
            UpdateLabels();
        }
        private void UpdateLabels()
        {
            // Fills items by position, not ID: from SKILL_EDIT_START the next eight items must be
            // first name, last name, number, speed, shot power, shot accuracy, body checking and
            // ballhandling. The body-checking row is written twice without advancing index,
            // setting its value and its left caption, which reads "Reaction" for goalies.
            int index = MenuObjects.IndexOf(GetItemByID(SKILL_EDIT_START));
            (MenuObjects[index++] as DoubleLabel).CaptionRight = EditPlayer.FirstName;
            (MenuObjects[index++] as DoubleLabel).CaptionRight = EditPlayer.LastName;
            (MenuObjects[index++] as DoubleLabel).CaptionRight = EditPlayer.Number.ToString();
            (MenuObjects[index++] as DoubleLabel).CaptionRight = ((int)EditPlayer.GetSkill(ClubPlayer.Skills.SPEED)).ToString();
            (MenuObjects[index++] as DoubleLabel).CaptionRight = ((int)EditPlayer.GetSkill(ClubPlayer.Skills.SHOT_POWER)).ToString();
            (MenuObjects[index++] as DoubleLabel).CaptionRight = ((int)EditPlayer.GetSkill(ClubPlayer.Skills.SHOT_ACCURACY)).ToString();
            (MenuObjects[index] as DoubleLabel).CaptionRight = ((int)EditPlayer.GetSkill(ClubPlayer.Skills.BODY_CHECKING)).ToString();
            (MenuObjects[index++] as DoubleLabel).CaptionLeft = EditPlayer.Position == ClubPlayer.PositionType.Goalie ? "Reaction" : "Body Checking";
            (MenuObjects[index++] as DoubleLabel).CaptionRight = ((int)EditPlayer.GetSkill(ClubPlayer.Skills.BALLHANDLING)).ToString();

            (GetItemByID(SKIN) as ColorSelector).SelectedColorIndex = EditPlayer.IsDarkSkinned ? 1 : 0;

            (GetItemByID(PLAYER_NUMBER) as Label).Caption = "Player " + (EditClub.Players.IndexOf(EditPlayer) + 1) + " of " + EditClub.Players.Count;
            (GetItemByID(NAME_LABEL) as Label).Caption = EditPlayer.FullName;
            (GetItemByID(PLAYER_OVERALL_RATING) as Label).Caption = "Overall Rating: " + ((int)EditPlayer.GetAverageSkill()).ToString();
        }
        public override void Update()
        {
            // Hidden every frame before the base update; it is shown again below only while an
            // editable row is selected.
            GetItemByID(ARROWS).Hide();

            base.Update();

            if (!IsActive()) return;

            int index = EditClub.Players.IndexOf(EditPlayer);
            // Maps the selected row to an edit slot: the number row gives -1 and the five skill
            // rows give 0 to 4, while the name rows give -3 and -2. E.g. with SKILL_EDIT_START at
            // index 4, selecting index 9 gives 9 - 7 = 2, shot accuracy.
            int skillNum = SelectedItem - (MenuObjects.IndexOf(GetItemByID(SKILL_EDIT_START)) + 3);

            if (ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                OnBack(null);
                return;
            }
            if (ControllingPad.JustPressedButton(Buttons.LeftTrigger))
            {
                // The left trigger wraps from the first player to the last; the right trigger
                // below wraps from the last to the first.
                index--;
                if (index < 0)
                {
                    index = EditClub.Players.Count - 1;
                }
                EditPlayer = EditClub.Players[index];
                UpdateLabels();
            }
            else if (ControllingPad.JustPressedButton(Buttons.RightTrigger))
            {
                index++;
                if (index >= EditClub.Players.Count)
                {
                    index = 0;
                }
                EditPlayer = EditClub.Players[index];
                UpdateLabels();
            }
            else if (skillNum >= -1 && skillNum < 5)
            {
                // Only the number row and the five skill rows reach here.
                GetItemByID(ARROWS).Show();
                GetItemByID(ARROWS).Position.Y = SelectedObject.Position.Y;

                // The value comes from the shown caption, so it must stay a plain integer; skills
                // are shown truncated to int, so stepping starts from the truncated value.
                int labelVal = int.Parse((SelectedObject as DoubleLabel).CaptionRight);
                int olderVal = labelVal;
                // Left and right may both fire in one frame; the result is kept within 0 to 99.
                if (ControllingPad.JustPressed(Actions.MENU_LEFT))
                {
                    labelVal--;
                    if (labelVal < 0) labelVal = 0;
                }
                if (ControllingPad.JustPressed(Actions.MENU_RIGHT))
                {
                    labelVal++;
                    if (labelVal > 99) labelVal = 99;
                }

                if (olderVal != labelVal)
                {
                    (SelectedObject as DoubleLabel).CaptionRight = labelVal.ToString();
                    // The number row writes Number; skill rows write Skill[skillNum], which relies
                    // on Skill positions 0 to 4 matching the order of the five skill labels. Only
                    // the skill branch calls UpdateLabels, refreshing the overall rating.
                    if (skillNum == -1)
                    {
                        EditPlayer.Number = labelVal;
                    }
                    else
                    {
                        EditPlayer.Skill[skillNum] = labelVal;

                        UpdateLabels();
                    }
                }
            }
        }

        public void OnChangeColor(object guiObject)
        {
            ColorSelector cs = guiObject as ColorSelector;
            if (cs.SelectedColorIndex == 1)
            {
                EditPlayer.IsDarkSkinned = true;
            }
            else
            {
                EditPlayer.IsDarkSkinned = false;
            }
        }
        GUIObject nameChanger;
        public void OnChangeName(object guiObject)
        {
            // Remembered so the asynchronous keyboard callback knows which name row to update.
            nameChanger = guiObject as DoubleLabel;
            PlayerIndex pi = PlayerIndex.One;
            // The keyboard is opened for one controller: with AllPads, the pad pressed last, or
            // pad 0 when none was; otherwise the controlling pad itself, which must be an XBoxPad.
            if (ControllingPad is AllPads)
            {
                XBoxPad xbp = (XBoxPad)(ControllingPad as AllPads).LastPressedPad();
                if (xbp == null)
                {
                    xbp = (XBoxPad)PadManager.GetPad(0);
                }
                pi = xbp.PlayerIndex;
            }
            else
            {
                pi = ((XBoxPad)ControllingPad).PlayerIndex;
            }
            Guide.BeginShowKeyboardInput(pi, "Team Name", "Enter a name for your team", (nameChanger as DoubleLabel).CaptionRight, GuideCallback, null);
        }

        void GuideCallback(IAsyncResult result)
        {
            // A null result means the keyboard was dismissed without text, and nothing changes.
            string retStr = Guide.EndShowKeyboardInput(result);
            if (retStr != null)
            {
                bool acceptString = true;
                for (int i = 0; i < retStr.Length; i++)
                {
                    // Removes characters the default font cannot draw; i steps back so the
                    // character that slides into position i is checked as well. E.g. if é is
                    // missing from the font, "René" becomes "Ren".
                    if (!GameScreen.defaultFont.Characters.Contains(retStr[i]))
                    {
                        retStr = retStr.Remove(i, 1);
                        i--;
                    }
                }
                // Text that is empty after filtering is ignored and the old name stays.
                if (retStr.Length <= 0)
                {
                    acceptString = false;
                }
                if (acceptString)
                {
                    // The first-name row is the SKILL_EDIT_START item; any other row edits the
                    // last name.
                    if (nameChanger == GetItemByID(SKILL_EDIT_START))
                    {
                        EditPlayer.FirstName = retStr;
                    }
                    else
                    {
                        EditPlayer.LastName = retStr;
                    }

                    // FullName is rebuilt from both parts and pushed to the header label as well
                    // as to the edited row.
                    EditPlayer.FullName = EditPlayer.FirstName + " " + EditPlayer.LastName;
                    (nameChanger as DoubleLabel).CaptionRight = retStr;
                    (GetItemByID(NAME_LABEL) as Label).Caption = EditPlayer.FullName;
                }
            }
        }

        /// <summary>
        /// Edits were written to the player objects as they were made, so leaving only switches
        /// menus.
        /// </summary>
        public void OnBack(object unused)
        {
            SwitchToMenu(new EditTeamMenu(EditClub));
        }
    }
}
