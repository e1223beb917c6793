/*
 * Draws a menu entry made of a caption and a framed text field holding Contents. The field is
 * yellow with an optional underscore cursor while in edit mode, and tan with centered text
 * otherwise; the shared slide type is set for the draw and reset afterwards.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
#endregion

namespace PRIRATIX
{
    class StringEditItem : MenuButton
    {
        string m_Contents;
        bool m_EditMode;
        bool m_BlinkOn = true;
        int m_MaxLength = 13;
        Menu m_ParentMenu;

        public string Contents
        {
            get { return m_Contents; }
            set { m_Contents = value; }
        }

        /// <summary>
        /// Height is one line of the font as a fraction of the viewport height, so it follows font
        /// size and resolution; the width is a fixed 0.2 in the same units.
        /// </summary>
        private void CalculateSize()
        {
            Vector2 size = m_Font.MeasureString("TESTING");
            float h = size.Y;
            h /= Graphics.GFXDevice.Viewport.Height;
            Height = h;
            Width = 0.2f;
        }

        public override void Draw(GameScreen menu)
        {
            menu.CurrentSlideType = SlideType;

            float origScreenX = Position.X;
            // The shift applies only while drawing and is undone before DebugDraw.
            Position.X += m_XOffset;
          
            menu.DrawTexture(Selected ? SelectedBackTexture : BackTexture, Left, Top, Width, Height);

            float border = 0.004f;
            menu.DrawTexture(GUIObject.BlankTexture, Position.X + border, Top + border, Width / 2.0f - border * 2.0f, Height - border * 2.0f, Color.Black);

            // The second box is 0.004 further in on each side, leaving a 0.004 black frame around
            // the fill.
            border += 0.004f;
            menu.DrawTexture(GUIObject.BlankTexture, Position.X + border, Top + border, Width / 2.0f - border * 2.0f, Height - border * 2.0f, m_EditMode ? Color.Yellow : new Color(240, 208, 120));

            menu.DrawString(Caption + " : ", Left + 0.02f, Position.Y, m_Font, (Selected ? Color.White : GameScreen.DefaultFontColor));

            if (m_EditMode)
                menu.DrawString(m_Contents + (m_BlinkOn ? "_" : ""), Left + Width / 2.0f + 0.02f, Position.Y, GameScreen.smallFont, Color.Black);
            else
                menu.DrawCenteredString(m_Contents, Left + Width * 3.0f / 4.0f, Position.Y, GameScreen.smallFont, Color.Black);

            Position.X = origScreenX;
            DebugDraw(menu);

            menu.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
        }
    }
}
