/*
 * A menu button that cycles through a list of text options and draws its caption right-justified
 * beside the current option. Left, right or click steps the selection with wrap-around, then fires
 * the shared callback so handlers read the new SelectedOption, then plays the left-right sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class OptionMenuItem : MenuButton
    {
        #region Fields

        /// <summary>
        /// Defaults to two entries; the array must not be empty, because Draw and SelectedOption
        /// index it directly.
        /// </summary>
        public string[] m_Options;
        private int m_SelectedOption;
        public float CenterOffset, CenterOffset2;
        #endregion
        #region Properties

        public string SelectedOption
        {
            get { return m_Options[m_SelectedOption]; }
            // Selects the first entry equal to value; an unmatched value leaves the selection
            // unchanged.
            set
            {
                for (int i = 0; i < m_Options.Length; i++)
                {
                    if (m_Options[i] == value)
                    {
                        m_SelectedOption = i;
                        return;
                    }
                }
            }
        }

        public int SelectedOptionIndex
        {
            get { return m_SelectedOption; }
            // No range check here, so callers must keep the index within m_Options.
            set { m_SelectedOption = value; }
        }
        #endregion
        public OptionMenuItem()
        {
            m_Options = new string[] { "On", "Off" };
            Caption = "Option Menu Item";

        }

        /// <summary>
        /// Replaces the array and resets the selection to the first entry.
        /// </summary>
        public void SetOptions(string[] options)
        {
            m_Options = options;
            m_SelectedOption = 0;
        }
        #region Update and Draw
        private void CalculateSize()
        {
            Vector2 Dimensions = m_Font.MeasureString("TESTING");
            float Y = Dimensions.Y;
            Y /= ((float)Graphics.GFXDevice.Viewport.Height);
            Height = Y;
            Width = .2f;
        }
        public override void Draw(GameScreen overlay)
        {
            overlay.CurrentSlideType = SlideType;
            Menu menu = (Menu)overlay;
            float XCache = Position.X;
            // The horizontal offset applies only for this draw and is undone at the end, so it
            // never accumulates in Position.
            Position.X += m_XOffset;

            float buffer = .02f * Width;

            // Layout is in fractions of Width: the caption ends 2% of the width left of the centre
            // point, and the option text is centred 21% plus CenterOffset2 further right.
            float OptionOffset = (.21f + CenterOffset2) * Width;
            float optionCenter = (CenterOffset) * Width;
            // The background is sized as texture pixels over a 1280 by 720 reference and shifted
            // up and left of the item.
            menu.DrawTexture(BackTexture,
                Left - BackTexture.Width / 1280.0f * 0.11f,
                Top - BackTexture.Height / 720.0f * .27f,
                BackTexture.Width / 1280.0f, BackTexture.Height / 720.0f, Color.White);
            
            if (Selected )
            {
                menu.DrawRightJustifiedString(Caption + " : ", Position.X + optionCenter - buffer, Position.Y, m_Font, GameScreen.DefaultFontColorSelected );
                menu.DrawCenteredString(m_Options[m_SelectedOption], Position.X + OptionOffset + optionCenter, Position.Y, m_Font, GameScreen.DefaultFontColorSelected);
            }
            else
            {
                menu.DrawRightJustifiedString(Caption + " : ", Position.X + optionCenter - buffer, Position.Y, m_Font, GameScreen.DefaultFontColor);
                menu.DrawCenteredString(m_Options[m_SelectedOption], Position.X + OptionOffset + optionCenter, Position.Y, m_Font, GameScreen.DefaultFontColor);
            }
            Position.X = XCache;
            DebugDraw(menu);

            overlay.CurrentSlideType = SlideTypes.DefaultValue;
        }
        #endregion
        #region Input

        public override void OnClick()
        {
            // Wraps forward: with two options, index 1 becomes 2 and the modulo returns it to 0.
            m_SelectedOption++;
            m_SelectedOption %= m_Options.Length;
            if (m_CallBack != null)
            {
                m_CallBack(this);
            }
            Audio.Play(Audio.Sounds.MenuLeftRight);
        }

        public override void OnClickRight()
        {
            OnClick();
        }

        public override void OnClickLeft()
        {
            // Wraps backward from the first entry to the last.
            m_SelectedOption--;
            if (m_SelectedOption < 0)
            {
                m_SelectedOption = m_Options.Length - 1;
            }

            if (m_CallBack != null)
            {
                m_CallBack(this);
            }
            Audio.Play(Audio.Sounds.MenuLeftRight);
        }
        #endregion
    }
}
