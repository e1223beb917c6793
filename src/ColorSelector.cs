/*
 * A menu button that cycles through a 13-entry colour palette. Left and right step with
 * wraparound, then call the callback and play a sound. Draw tints a swatch with the chosen colour
 * under the button texture and writes the caption beside it. SetColor selects a matching palette
 * entry, or writes the colour into a given slot.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace PRIRATIX
{
    public class ColorSelector : MenuButton
    {
        /// <summary>
        /// Static, so the swatch texture is fetched once for all selectors.
        /// </summary>
        static Texture2D m_ColorSelectorTexture = ContentCacher.GetTexture( "GUI/buttonColor" );


        /// <summary>
        /// Public and mutable. SetColor can overwrite an entry, but the count stays at 13.
        /// </summary>
        public Color[] m_Options = new Color[] { 
            Color.AliceBlue,
            Color.AntiqueWhite,
            Color.Aquamarine,
            Color.Azure,
            Color.Black,
            Color.Blue,
            Color.Red,
            Color.Yellow,
            Color.Green,
            Color.HotPink,
            Color.Purple, 
            Color.RosyBrown, 
            Color.RoyalBlue, 
        };

        int m_SelectedOption = 0;

        public Color SelectedColor
        {
            get
            {
                return m_Options[m_SelectedOption];
            }
        }

        /// <summary>
        /// The setter stores any value. Callers must keep it within 0 to 12, because SelectedColor
        /// and Draw index m_Options directly.
        /// </summary>
        public int SelectedColorIndex
        {
            get { return m_SelectedOption; }
            set { m_SelectedOption = value; }
        }

        public string Caption;
        public GameScreen.Font Font = GameScreen.Font.DefaultValue;

        public ColorSelector()
        {
            BackTexture = ContentCacher.GetTexture( "GUI/button02" );
        }

        public void SetColor( Color clr, int slot )
        {
            for( int i = 0; i < m_Options.Length; i++ )
            {
                // Compares RGB only; alpha is ignored. Squared channel differences below 0.0001
                // mean each channel is within 0.01, so a 0.005 difference (0.000025) matches. The
                // first matching entry wins.
                Vector3 temp = clr.ToVector3() - m_Options[i].ToVector3();
                temp *= temp;
                if( temp.X < 0.0001f && temp.Y < 0.0001f && temp.Z < 0.0001f )
                {
                    m_SelectedOption = i;
                    return;
                }
            }
            // With no match, the colour replaces whatever is at slot, which must be a valid index.
            m_Options[slot] = clr;
            m_SelectedOption = slot;
        }


        void CalculateSize()
        {
            Vector2 size = m_Font.MeasureString( "TESTING" );
            float h = size.Y;
            // Height is the sample text's pixel height as a fraction of the viewport height: 36 px
            // on a 720 px viewport gives 0.05. Width is fixed at 0.2.
            h /= Graphics.GFXDevice.Viewport.Height;
            Height = h;
            Width = 0.2f;
        }

        public override void Draw( GameScreen menu )
        {

            menu.CurrentSlideType = SlideType;
            float xHorzSpace = 0.004f;
            float currXOffset = m_XOffset;
            #region Draw Ind

            // The tinted swatch is drawn first and the white button texture on top at the same
            // rectangle. Sizes are texture pixels over a 1280 by 720 reference, shifted left by
            // 11% and up by 27% of that size.
            menu.DrawTexture( m_ColorSelectorTexture,
                Left - ((float)BackTexture.Width / 1280) * 0.11f,
                Top - ((float)BackTexture.Height / 720) * 0.27f,
                ((float)BackTexture.Width / 1280),
                ((float)BackTexture.Height / 720),
                m_Options[m_SelectedOption] );

            menu.DrawTexture( BackTexture,
                Left - ((float)BackTexture.Width / 1280) * 0.11f,
                Top - ((float)BackTexture.Height / 720) * 0.27f,
                ((float)BackTexture.Width / 1280),
                ((float)BackTexture.Height / 720),
                Color.White );
            #endregion

            xHorzSpace += xHorzSpace;

            menu.DrawString( Caption,
                        Left + 0.02f + currXOffset,
                        Position.Y,
                        m_Font,
                        Selected ? Color.White : GameScreen.DefaultFontColor );

            DebugDraw( menu );
            // Restores the default slide type, since the menu's setting is shared with later
            // draws.
            menu.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
        }

        public override void OnClick()
        {

            // Steps forward with modulo wrap: index 12 gives 13 % 13 = 0.
            m_SelectedOption++;
            m_SelectedOption %= m_Options.Length;


            if( m_CallBack != null )
            {
                m_CallBack( this );
            }

            Audio.Play( Audio.Sounds.MenuLeftRight );
        }

        public override void OnClickRight()
        {
            OnClick();
        }

        public override void OnClickLeft()
        {
            m_SelectedOption--;
            if( m_SelectedOption < 0 )
            {
                // Stepping back from 0 wraps to the last entry.
                m_SelectedOption = m_Options.Length - 1;
            }

            if( m_CallBack != null )
            {
                m_CallBack( this );
            }
            Audio.Play( Audio.Sounds.MenuLeftRight );
        }
    }
}
