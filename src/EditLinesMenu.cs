/*
 * Shows and edits one of a club's four lines of six players. The menu objects from the
 * PLAYER_GRID_START item onward form a grid: six labels carrying number and name, then six whose
 * right caption carries average skill. The triggers cycle which line is shown. Left, right or
 * accept on a player label asks the club to move that player. Every change redraws through
 * UpdateLabels.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    public class EditLinesMenu : Menu
    {
        private Club EditClub;

        /// <summary>
        /// Index of the line being shown, kept in 0..3 by the trigger handling in Update.
        /// </summary>
        int CurrentLine;

        private const int PLAYER_GRID_START = 1;
        private const int LINE_NUMBER_OPTION = 2;
        private const int GOALIE_OPTION = 3;

        public EditLinesMenu(Club club)
        {
            this.EditClub = club;
        }

        public EditLinesMenu()
        {
        }

        public override void Init()
        {
            base.Init();

            UpdateLabels(null);
        }

        public void UpdateLabels(Object unused)
        {
            (GetItemByID(LINE_NUMBER_OPTION) as Label).Caption = "Line: " + (CurrentLine + 1);

            // The line must hold at least six players, since slots 0 to 5 are read directly.
            List<ClubPlayer> currentLine = EditClub.GetLine(CurrentLine);

            // Grid slots are found by position relative to the PLAYER_GRID_START item, so the
            // order of MenuObjects matters: slot i sits at startIndex + i and its skill label at
            // startIndex + i + 6.
            int startIndex = MenuObjects.IndexOf(GetItemByID(PLAYER_GRID_START));

            for (int i = 0; i < 6; i++)
            {
                (MenuObjects[startIndex + i] as DoubleLabel).CaptionRight = currentLine[i].FullName;
                (MenuObjects[startIndex + i] as DoubleLabel).CaptionLeft = currentLine[i].Number.ToString();
                (MenuObjects[startIndex + i + 6] as DoubleLabel).CaptionRight = ((int)currentLine[i].GetAverageSkill()).ToString();
            }


        }

        public override void Update()
        {
            base.Update();

            int startIndex = MenuObjects.IndexOf(GetItemByID(PLAYER_GRID_START));

            // Each frame every skill label is reset to dark red and turned red only while its
            // matching name label is selected.
            for (int i = 0; i < 6; i++)
            {
                (MenuObjects[startIndex + i + 6] as DoubleLabel).BackColorRight = Color.DarkRed;
                if (MenuObjects[startIndex + i].Selected)
                    (MenuObjects[startIndex + i + 6] as DoubleLabel).BackColorRight = Color.Red;
            }

            // The highlight runs even when the menu is inactive; only the input handling below is
            // skipped.
            if (!IsActive())
                return;

            if (ControllingPad.JustPressedButton(Buttons.LeftTrigger))
            {
                CurrentLine--;
                if (CurrentLine < 0)
                    CurrentLine = 3;

                UpdateLabels(null);
            }
            else
                if (ControllingPad.JustPressedButton(Buttons.RightTrigger))
                {
                    CurrentLine++;
                    if (CurrentLine > 3)
                        CurrentLine = 0;

                    UpdateLabels(null);
                }
                else
                    if (ControllingPad.JustPressed(Actions.MENU_BACK))
                    {
                        SwitchToMenu(new PauseMenu());
                    }
                    else
                        if (ControllingPad.JustPressed(Actions.MENU_LEFT) ||
                            ControllingPad.JustPressed(Actions.MENU_RIGHT) ||
                            ControllingPad.JustPressed(Actions.MENU_ACCEPT))
                        {
                            if (SelectedObject is DoubleLabel)
                            {
                                int startIdx = MenuObjects.IndexOf(GetItemByID(PLAYER_GRID_START));
                                // Slot is the selected label's offset from the grid start, e.g.
                                // the third name label gives 2; left sends -1 to SwitchLinePlayer,
                                // while right or accept send 1.
                                int slot = MenuObjects.IndexOf(SelectedObject) - startIdx;
                                int swapValue = 1;
                                if (ControllingPad.JustPressed(Actions.MENU_LEFT))
                                    swapValue = -1;

                                EditClub.SwitchLinePlayer(CurrentLine, slot, swapValue);
                                UpdateLabels(null);
                            }
                        }
        }
    }
}
