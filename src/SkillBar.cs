/*
 * Menu bar showing Value from 0 to 100 as a cropped front texture over a back texture, with a
 * caption and the rounded value on top. A bar with Cost of 0 or more is a training bar and also
 * shows its price. Clicks report to the menu callback as an object array of the bar and a step of
 * +1 or -1. Update eases m_XOffset in while the bar is selected and back out when it is not.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX;

namespace PRIRATIX
{
    public class SkillBar : GUIObject
    {
        public Color CaptionColor = GameScreen.DefaultFontColor;
        public GameScreen.Font Font = GameScreen.Font.DefaultValue;
        public string Caption;

        public AlignmentType Alignment;

        Texture2D m_BackTexture;
        Texture2D m_FrontTexture;
        Texture2D m_SideArrows;
        public int Cost = -1;
        public float Value = 10;
        public bool Active = false;
        public bool CanAfford = false;

        /// <summary>
        /// Cost defaults to -1, so bars are plain skill bars unless a cost is set.
        /// </summary>
        public bool IsTrainingBar
        {
            get { return Cost >= 0; }
        }

        public SkillBar()
        {
            Caption = "NEW SKILL";
            Position = new Vector2(0.5f, 0.5f);
            m_BackTexture = PRIRATIX.ContentCacher.GetTexture("Textures/GUI/skillbar1");
            m_FrontTexture = PRIRATIX.ContentCacher.GetTexture("Textures/GUI/skillbar2");

            m_SideArrows = PRIRATIX.ContentCacher.GetTexture("Textures/GUI/littleSideArrows");
        }

        public override bool IsSelectable
        {
            // Only visible bars marked Active can take menu focus.
            get { return Visible && Active; }
        }

        public void SetFont(SpriteFont font)
        {
            Debug.ErrorHandler.Error("Obsolete function called");
        }

        internal float m_XOffset = 0;
        internal SpriteFont m_Font
        {
            get { return GameScreen.GetFont(Font); }
        }

        public override void Update()
        {
            base.Update();
            float max = 0.01f;
            float speed = 0.1f;
            // Moves 0.1 per real-time second toward 0.01 when selected, or back to 0. Example:
            // 0.05 s adds 0.005; the next such frame clamps at 0.01.
            if (Selected)
            {
                if (m_XOffset < max)
                    m_XOffset += speed * MainGame.ElapsedRealTime;
                m_XOffset = Math.Min(max, m_XOffset);
            }
            else
            {
                if (m_XOffset > 0)
                    m_XOffset -= speed * MainGame.ElapsedRealTime;
                m_XOffset = Math.Max(0, m_XOffset);
            }
        }

        public override void OnClick()
        {
            if (m_CallBack != null)
            {
                // Left sends -1 and click or right sends +1, so the callback reads element 1 as
                // the direction of the change.
                m_CallBack(new object[] { this, 1f });
            }
        }

        public override void OnClickLeft()
        {
            if (m_CallBack != null)
            {
                m_CallBack(new object[] { this, -1f });
            }
        }
        public override void OnClickRight()
        {
            OnClick();
        }

        public override void Draw(GameScreen gameScreen)
        {
            // Requires the screen to be a Menu; the slide and fade types set here apply only to
            // this bar's drawing and are reset to their defaults at the end.
            Menu menu = (Menu)gameScreen;
            gameScreen.CurrentSlideType = SlideType;
            gameScreen.CurrentFadeType = FadeType;

            // Unselected bars draw with alpha 180, selected ones with 255. Side arrows appear only
            // on selected non-training bars, since training bars show their price instead.
            float alpha = 180;
            if (Selected)
            {
                if (!IsTrainingBar)
                    menu.DrawTexture(m_SideArrows, Right, Top, Height, Height, Color.White);
                alpha = 255;
            }
            Color tint = new Color(1, 1, 1, (int)(byte)alpha);
            float halfWidth = Width / 2;
            menu.DrawTexture(m_BackTexture, Position.X, Top, halfWidth, Height, tint);

            // The fill is cropped, not stretched: a Value of 45 draws 45% of halfWidth and 45% of
            // the texture width.
            float percent = Value / 100;
            menu.DrawTexture(m_FrontTexture, Position.X, Top, halfWidth * percent, Height, tint, new Rectangle(0, 0, (int)(m_FrontTexture.Width * percent), m_FrontTexture.Height));

            Color caption_color = Selected ? Color.Yellow : CaptionColor;
            if (Alignment == AlignmentType.Left)
                menu.DrawString(Caption, Left, Position.Y, m_Font, caption_color);
            else if (Alignment == AlignmentType.Center)
                menu.DrawCenteredString(Caption, Position.X + 0.02f, Position.Y, m_Font, caption_color);
            else if (Alignment == AlignmentType.Right)
                menu.DrawRightJustifiedString(Caption, Position.X - 0.01f, Position.Y, m_Font, caption_color);

            // draw cost!
            if (IsTrainingBar)
                menu.DrawString(" $" + Cost.ToString(), Right + 0.02f, Position.Y + 0.005f, m_Font, CanAfford ? new Color(0, 255, 255, 255) : Color.Red);
            // Centered on the bar, which spans halfWidth from Position.X; "#0" rounds to a whole
            // number.
            menu.DrawCenteredString(Value.ToString("#0"), Position.X + Width / 4, Position.Y, m_Font, caption_color);


            gameScreen.CurrentSlideType = SlideTypes.DefaultValue;
            gameScreen.CurrentFadeType = FadeTypes.DefaultValue;
            base.Draw(gameScreen);
        }
    }
}
