/*
 * Draws a two-part label: a left and a right background box with nub textures at both ends, a
 * caption in each half aligned on its own, and an optional pulsing highlight across the whole
 * width. CenterX sets where the halves meet, as a fraction of Width. Draw sets the overlay's slide
 * and fade types and the global font scale, draws, and then puts that state back so later objects
 * are unaffected. A label reacts to clicks only when it is visible and marked Selectable, and
 * SkillColorize recolors the right half from the number shown there.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    // A label split in two halves, each with its own caption, colors and alignment
    public class DoubleLabel : GUIObject
    {
        public enum SelectionType
        {
            Selectable = 0,
            NotSelectable = 1,
        }

        public string CaptionLeft;
        public string CaptionRight;
        public GUIObject.AlignmentType AlignmentLeft;
        public GUIObject.AlignmentType AlignmentRight;
        public bool SkillSelected;

        public Color ColorLeft = Color.White;
        public Color ColorRight = Color.Red;
        public Color BackColorLeft = Color.Black;
        public Color BackColorRight = Color.Gray;
        public float CenterX = 0.5f;
        public GameScreen.Font TextFont = GameScreen.Font.DefaultValue;
        public float Scale = 1f;
        /// <summary>
        /// Defaults to NotSelectable, so a new label ignores clicks until this is changed.
        /// </summary>
        public SelectionType ButtonType = SelectionType.NotSelectable;

        /// <summary>
        /// Loaded once when the type is initialized and shared by every label.
        /// </summary>
        static Texture2D m_SelectTexture = ContentCacher.GetTexture("GUI/BLANK");
        static Texture2D m_LeftNubTexture = ContentCacher.GetTexture("GUI/labelLeftNub");
        static Texture2D m_RightNubTexture = ContentCacher.GetTexture("GUI/labelRightNub");

        /// <summary>
        /// Kept out of XML serialization. The getter always yields null and the setter discards its
        /// value, so drawing goes through the internal font property, which looks up TextFont.
        /// </summary>
        [XmlIgnore]
        public SpriteFont Font
        {
            get { return null; }
            set { }
        }

        internal SpriteFont font
        {
            get { return GameScreen.GetFont(TextFont); }
        }

        public override bool IsSelectable
        {
            get { return Visible && ButtonType == SelectionType.Selectable; }
        }

        // Color the right half by the skill value shown in it
        public void SkillColorize()
        {
            // CaptionRight must hold a plain integer; int.Parse throws if it is empty or not
            // numeric.
            int skill = int.Parse(CaptionRight);

            // Three bands: 25 gives dark red, 50 gives dark blue, and 70 or more gives dark green
            // because the upper check is inclusive.
            if (skill < 30)
            {
                BackColorRight = Color.DarkRed;
                return;
            }

            if (skill >= 70)
            {
                BackColorRight = Color.DarkGreen;
                return;
            }

            BackColorRight = Color.DarkBlue;
        }

        public override void OnClick()
        {
            if (!IsSelectable)
                return;

            // The accept sound plays only when a callback is registered, so a selectable label
            // without one stays silent.
            if (m_CallBack != null)
            {
                m_CallBack.Invoke(this);
                Audio.Play(Audio.Sounds.MenuAccept);
            }
        }

        public override void Draw(GameScreen overlay)
        {
            overlay.CurrentSlideType = SlideType;
            overlay.CurrentFadeType = FadeType;

            Graphics.FontScale = Scale;

            // Nubs are an eighth of the height wide and sit outside Left and Right, so the drawn
            // shape spans Width plus two nub widths.
            float nubWidth = Height / 8f;

            Color leftBack = BackColorLeft;
            Color rightBack = BackColorRight;

            // Selection replaces both custom back colors with fixed grays, keeping the right half
            // slightly different from the left.
            if (Selected)
            {
                leftBack = Color.DimGray;
                rightBack = new Color(78, 78, 78, 255);
            }

            overlay.DrawTexture(m_LeftNubTexture, Left - nubWidth, Top, nubWidth, Height, leftBack);
            overlay.DrawTexture(m_RightNubTexture, Right, Top, nubWidth, Height, rightBack);
            overlay.DrawTexture(GUIObject.BlankTexture, Left, Top, Width * CenterX, Height, leftBack);
            overlay.DrawTexture(GUIObject.BlankTexture, Left + Width * CenterX, Top, Width * (1f - CenterX), Height, rightBack);

            if (SkillSelected)
            {
                // pulse the highlight
                float pulse = (float)Math.Sin(MainGame.RealTimeStamp * 0.01f);
                // Sine ranges over -1..1; adding one and halving maps it to 0..1 for use as the
                // highlight alpha.
                pulse++;
                pulse /= 2f;

                overlay.DrawTexture(m_SelectTexture, Left - nubWidth, Top, Width + nubWidth * 2f, Height, new Color(1f, 1f, 1f, pulse));
            }

            // X of the boundary between the halves. With Left 0.2, Width 0.4 and CenterX 0.5 it is
            // 0.4, and a centered left caption lands at 0.3.
            float split = Width * CenterX + Left;

            switch (AlignmentLeft)
            {
                case GUIObject.AlignmentType.Left:
                    // The 0.005 inset keeps text off the box edges; an alignment value outside
                    // these three cases draws no caption for that half.
                    overlay.DrawString(CaptionLeft, Left + 0.005f, Position.Y, font, ColorLeft);
                    break;
                case GUIObject.AlignmentType.Right:
                    overlay.DrawRightJustifiedString(CaptionLeft, split - 0.005f, Position.Y, font, ColorLeft);
                    break;
                case GUIObject.AlignmentType.Center:
                    overlay.DrawCenteredString(CaptionLeft, (Left + split) / 2f, Position.Y, font, ColorLeft);
                    break;
            }

            switch (AlignmentRight)
            {
                case GUIObject.AlignmentType.Left:
                    overlay.DrawString(CaptionRight, split + 0.005f, Position.Y, font, ColorRight);
                    break;
                case GUIObject.AlignmentType.Right:
                    overlay.DrawRightJustifiedString(CaptionRight, Right - 0.005f, Position.Y, font, ColorRight);
                    break;
                case GUIObject.AlignmentType.Center:
                    overlay.DrawCenteredString(CaptionRight, (Right + split) / 2f, Position.Y, font, ColorRight);
                    break;
            }

            // Restore shared overlay and font state so objects drawn afterwards don't inherit this
            // label's settings.
            overlay.CurrentFadeType = GUIObject.FadeTypes.DefaultValue;
            overlay.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
            Graphics.FontScale = 1f;

            base.Draw(overlay);
        }
    }
}
