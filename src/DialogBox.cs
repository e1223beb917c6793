/*
 * Modal message box that replaces the current main screen and reports the player's choice through
 * a callback. Each static Show or Open method builds a box that remembers the screen it covers,
 * installs it as MainGame.MainGameScreen and calls Init. Init picks which buttons to show from the
 * box type and word-wraps the caption into five label rows. Update then reads the controlling pad
 * each frame, fades the box out and calls back. The callback's argument depends on the type: the
 * Type value for Confirm and Retry, the string "YES" or "NO" for YesNo, or false for Purchase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    /// <summary>
    /// This class creates dialog boxes that float above other menus.
    /// </summary>
    public class DialogBox : Menu
    {
        private enum Type { YesNo, Purchase, Confirm, Retry }

        /// <summary>
        /// Menu item IDs looked up with GetItemByID; LINE_1 to LINE_5 must stay consecutive because
        /// Init addresses them as LINE_1 + i.
        /// </summary>
        const int YES_BUTTON = 1;
        const int NO_BUTTON = 2;
        const int PURCHASE_BUTTON = 3;
        const int CONTINUE_BUTTON = 4;
        const int LINE_1 = 5;
        const int LINE_2 = 6;
        const int LINE_3 = 7;
        const int LINE_4 = 8;
        const int LINE_5 = 9;
        const int CANCEL_BUTTON = 10;

        CallBackFunction m_CallBack = null;
        string m_Caption = "";
        /// <summary>
        /// Screen that was showing when the box opened; Retry makes it the main screen again when
        /// closing.
        /// </summary>
        GameScreen m_ParentOverlay = null;
        Type m_Type = Type.YesNo;

        //first create the regular confirm box
        static public void ShowConfirm(string caption)
        {
            ShowConfirm(caption, null);
        }

        static public void ShowConfirm(string caption, CallBackFunction func)
        {
            // The current main screen is captured as the parent before the box replaces it.
            DialogBox dlg = new DialogBox(caption, func, MainGame.MainGameScreen, Type.Confirm);
            MainGame.MainGameScreen = dlg;
            dlg.Init();
        }

        //now create my yes confirm box
        static public void OpenYesNo(string caption, CallBackFunction func)
        {
            DialogBox dlg = new DialogBox(caption, func, MainGame.MainGameScreen, Type.YesNo);
            MainGame.MainGameScreen = dlg;
            dlg.Init();
        }

        static public void ShowPurchaseMessage(string caption, CallBackFunction func)
        {
            DialogBox dlg = new DialogBox(caption, func, MainGame.MainGameScreen, Type.Purchase);
            MainGame.MainGameScreen = dlg;
            dlg.Init();
        }

        static public void ShowRetry(string caption, CallBackFunction func)
        {
            DialogBox dlg = new DialogBox(caption, func, MainGame.MainGameScreen, Type.Retry);
            MainGame.MainGameScreen = dlg;
            dlg.Init();
        }

        public DialogBox()
        {
        }

        private DialogBox(string caption, CallBackFunction func, GameScreen parentOverlay, Type type)
        {
            m_Caption = caption;
            m_CallBack = func;
            m_ParentOverlay = parentOverlay;
            m_Type = type;
        }

        private List<string> BreakIntoLines(string str, Microsoft.Xna.Framework.Graphics.SpriteFont font, float maxX)
        {
            List<string> list = new List<string>();
            // Widths are measured in pixels at the current font scale, while maxX arrives as a
            // fraction of the viewport width and is converted on the next line.
            float width = font.MeasureString(str).X * Graphics.FontScale;
            maxX *= Graphics.GFXDevice.Viewport.Width;
            while (str.Length > 0)
            {
                string s = str;
                // Drops trailing words until the line fits; a single word wider than the limit
                // still goes on a line of its own, because the loop stops when no space remains
                // past the first character.
                while (width > maxX && s.LastIndexOf(' ') > 0)
                {
                    s = RemoveWord(s);
                    width = font.MeasureString(s).X * Graphics.FontScale;
                }
                list.Add(s);
                // The space at the cut stays at the front of the remaining text, so each following
                // line starts with it.
                str = str.Substring(s.Length, str.Length - s.Length);
                width = font.MeasureString(str).X * Graphics.FontScale;
            }

            return list;
        }

        private string RemoveWord(string str)
        {
            // Scans back to the last space after index 0 and returns the text before it, or an
            // empty string when there is none.
            int i = str.Length - 1;
            for (; i > 0 && str[i] != ' '; i--)
            {
            }

            return str.Substring(0, i);
        }

        public override void Init()
        {
            base.Init();
            Audio.Play(Audio.Sounds.MenuPopUp);
            foreach (GUIObject obj in MenuObjects)
            {
                obj.Show();
            }


            // All items were shown above, so each case only hides what its type does not use;
            // Retry has no case and keeps every button visible.
            switch (m_Type)
            {
                case Type.Confirm:
                    GetItemByID(YES_BUTTON).Hide();
                    GetItemByID(NO_BUTTON).Hide();
                    GetItemByID(PURCHASE_BUTTON).Hide();
                    GetItemByID(CANCEL_BUTTON).Hide();
                    break;
                case Type.YesNo:
                    GetItemByID(CONTINUE_BUTTON).Hide();
                    GetItemByID(PURCHASE_BUTTON).Hide();
                    GetItemByID(CANCEL_BUTTON).Hide();
                    break;
                case Type.Purchase:
                    GetItemByID(YES_BUTTON).Hide();
                    GetItemByID(NO_BUTTON).Hide();
                    GetItemByID(CONTINUE_BUTTON).Hide();
                    break;
            }


            //add line returns in the message, but only if necessary
            List<string> lines = BreakIntoLines(m_Caption, GameScreen.defaultFont, .45f);
            // Lines are bottom-aligned in the five labels: two lines give offset 3, so labels 1-3
            // are blank and labels 4-5 hold the text. With more than five lines the offset is
            // negative and only the last five are shown.
            int offset = 5 - lines.Count;
            for (int i = 0; i < 5; i++)
            {
                if (i < offset)
                {
                    (GetItemByID(LINE_1 + i) as Label).Caption = "";
                }
                else
                {
                    (GetItemByID(LINE_1 + i) as Label).Caption = lines[i - offset];
                }
                (GetItemByID(LINE_1 + i) as Label).Alignment = GUIObject.AlignmentType.Center;
            }
        }

        public override void Update()
        {
            base.Update();
            // Input is read only while IsActive reports true.
            if (!IsActive())
            {
                return;
            }

            if (m_Type == Type.Confirm)
            {
                if (ControllingPad.JustPressed(Actions.MENU_ACCEPT) || ControllingPad.JustPressed(Actions.MENU_BACK))
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    FadeOut();
                    if (m_CallBack != null)
                    {
                        m_CallBack(Type.Confirm);
                    }
                }
            }

            if (m_Type == Type.YesNo)
            {
                if (ControllingPad.JustPressed(Actions.MENU_ACCEPT))
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    FadeOut();
                    if (m_CallBack != null)
                    {
                        // On accept the fade starts before the callback, while the back path below
                        // calls back first.
                        m_CallBack("YES");
                    }
                }
                else if (ControllingPad.JustPressed(Actions.MENU_BACK))
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    if (m_CallBack != null)
                    {
                        m_CallBack("NO");
                    }
                    FadeOut();
                }
            }
            else if (m_Type == Type.Purchase)
            {
                // The box also closes with false, without any press, once ELDAREN.DRM.IsTrialMode
                // is false.
                if (ControllingPad.JustPressed(Actions.MENU_BACK) || !ELDAREN.DRM.IsTrialMode)
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    FadeOut();
                    if (m_CallBack != null)
                    {
                        m_CallBack(false);
                    }
                }
                else if (ControllingPad.JustPressed(Actions.MENU_BUTTON_3))
                {
                    //show purchase dlg
                    ELDAREN.DRM.ShowPurchasePage(ControllingPad);
                }
            }
            else if (m_Type == Type.Retry)
            {
                if (ControllingPad.JustPressed(Actions.MENU_ACCEPT))
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    FadeOut();
                    // Accept closes without calling back; only MENU_BUTTON_3 reports Type.Retry.
                    MainGame.MainGameScreen = m_ParentOverlay;
                }
                else if (ControllingPad.JustPressed(Actions.MENU_BUTTON_3))
                {
                    Audio.Play(Audio.Sounds.MenuAccept);
                    FadeOut();
                    MainGame.MainGameScreen = m_ParentOverlay;
                    if (m_CallBack != null)
                    {
                        m_CallBack(Type.Retry);
                    }
                }
            }
        }
    }
}
