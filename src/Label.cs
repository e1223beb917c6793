/*
 * On-screen text element. Draw sets the overlay's slide and fade types, calls the base draw, then
 * draws the caption with one of three alignment calls while Graphics.FontScale holds Scale, and
 * restores all three values afterwards. The font drawn always comes from TextFont through
 * GameScreen.GetFont. The public Font property returns null and ignores assignment, so
 * constructors that take a SpriteFont do not change the font drawn.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class Label : GUIObject
    {
        public Color Color = Color.White;
        public string Caption;
        public AlignmentType Alignment;
        public GameScreen.Font TextFont = GameScreen.Font.DefaultValue;
        public float Scale = 1.0f;

        /// <summary>
        /// XmlIgnore keeps this property out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public SpriteFont Font
        {
            get
            {
                return null;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Looked up again on each access, so a change to TextFont takes effect on the next Draw.
        /// </summary>
        internal SpriteFont m_Font
        {
            get
            {
                return GameScreen.GetFont(this.TextFont);
            }
        }

        public Label()
        {
            this.Caption = "New Label";
        }

        public Label(string caption, Color color, AlignmentType alignment)
        {
            this.Caption = caption;
            this.Color = color;
            this.Alignment = alignment;
        }

        public Label(string caption, Color color)
        {
            this.Caption = caption;
            this.Color = color;
        }

        public Label(string caption)
        {
            this.Caption = caption;
            this.Position = Vector2.Zero;
        }

        public Label(string caption, SpriteFont font)
        {
            this.Caption = caption;
            this.Position = Vector2.Zero;
            this.Font = font;
        }

        public Label(string caption, SpriteFont font, Color clr)
        {
            this.Caption = caption;
            this.Position = Vector2.Zero;
            this.Font = font;
            this.Color = clr;
        }

        public Label(string caption, float x, float y)
        {
            this.Caption = caption;
            this.Position = new Vector2(x, y);
            this.Width = 0.1f;
        }

        public override void Draw(GameScreen overlay)
        {
            overlay.CurrentSlideType = this.SlideType;
            overlay.CurrentFadeType = this.FadeType;
            base.Draw(overlay);
            Graphics.FontScale = Scale;
            // Only Left, Center and Right draw anything. Left draws from the left edge plus 0.02
            // and 0.01 above Position.Y, while the other two use Position as it is.
            if (this.Alignment == AlignmentType.Left)
            {
                overlay.DrawString(this.Caption, this.Left + 0.02f, this.Position.Y - 0.01f, this.m_Font, this.Color);
            }
            else if (this.Alignment == AlignmentType.Center)
            {
                overlay.DrawCenteredString(this.Caption, this.Position.X, this.Position.Y, this.m_Font, this.Color);
            }
            else if (this.Alignment == AlignmentType.Right)
            {
                overlay.DrawRightJustifiedString(this.Caption, this.Position.X, this.Position.Y, this.m_Font, this.Color);
            }
            // Put back to 1 so that later text drawn by other objects is not scaled.
            Graphics.FontScale = 1f;
            overlay.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
            overlay.CurrentFadeType = GUIObject.FadeTypes.DefaultValue;
        }

        /// <summary>
        /// Activator creates the same runtime type, so a subclass gets a copy of its own kind; it
        /// needs a parameterless constructor. Only the fields listed below are copied, and
        /// String.Copy throws if Caption is null.
        /// </summary>
        public override GUIObject Clone()
        {
            Label l = (Label)Activator.CreateInstance(this.GetType());
            l.Scale = this.Scale;
            l.Position = this.Position;
            l.Height = this.Height;
            l.Width = this.Width;
            l.Caption = String.Copy(this.Caption);
            l.Alignment = this.Alignment;
            l.Color = this.Color;
            l.TextFont = this.TextFont;
            return l;
        }
    }
}
