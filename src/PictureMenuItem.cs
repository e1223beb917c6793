/*
 * A GUI image that can scroll sideways and pulse in size. Each Draw or DrawRotated advances a
 * wrap-around scroll offset and a throb phase by the real time elapsed since the previous draw. It
 * then draws the texture and, when scrolled, a second unscaled copy to its right. Texture loads by
 * content name through ContentCacher, while ActualTexture takes a texture object directly and is
 * left out of XML serialization.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System;

namespace PRIRATIX
{
    public class PictureMenuItem : GUIObject
    {
        [XmlIgnoreAttribute]
        public Texture2D ActualTexture
        {
            get
            {
                return m_Texture;
            }
            set
            {
                m_Texture = value;
            }
        }
        /// <summary>
        /// Starts as the blank GUI texture until a texture is assigned.
        /// </summary>
        internal Texture2D m_Texture = GUIObject.BlankTexture;

        /// <summary>
        /// Rate at which the throb phase changes per 1000 time units; its sign flips at each end of
        /// the phase, and 0 turns pulsing off.
        /// </summary>
        public float Throb = 0.0f;
        /// <summary>
        /// Largest fractional size change: with 0.05, the size swings between 95% and 105%.
        /// </summary>
        public float ThrobMagnitude = 0.05f;


        public string Texture
        {
            get
            {
                return m_Texture.Name;
            }
            set
            {
                m_Texture = ContentCacher.GetTexture(value);
            }
        }

        public PictureMenuItem()
        {
            Height = 0.2f;
            Width = 0.2f;

        }
        public override GUIObject Clone()
        {
            // Activator builds the runtime type, so a subclass clone keeps its own type; it needs
            // a parameterless constructor. Scroll position and throb phase are not copied, so the
            // clone starts them afresh.
            PictureMenuItem p = (PictureMenuItem)System.Activator.CreateInstance(this.GetType());
            p.Position = this.Position;
            p.Height = this.Height;
            p.Width = this.Width;
            p.Texture = this.Texture;
            p.Color = this.Color;
            p.Throb = this.Throb;
            p.ThrobMagnitude = this.ThrobMagnitude;
            p.m_ScrollSpeedX = this.m_ScrollSpeedX;
            return p;
        }

        public Color Color = Color.White;
        
        private float m_ThrobSize = 1.0f;
        private float m_ScrollSpeedX;
        private float m_ScrollPosX;

        /// <summary>
        /// Set at construction, so the first draw's elapsed time covers everything since the item
        /// was created.
        /// </summary>
        int m_TimeStamp = MainGame.RealTimeStamp;


        public PictureMenuItem(float height, float width, String texture, float scrollSpeed)
        {
            // This constructor centres the item at (0.5, 0.5).
            Position = Microsoft.Xna.Framework.Vector2.One / 2;
            Height = height;
            Width = width;
            m_Texture = ContentCacher.GetTexture(texture);
            m_ScrollSpeedX = scrollSpeed;

        }

        public byte Alpha
        {
            set
            {
                // Color is a struct field, so this writes the alpha of the item's own color.
                Color.A = value;
            }
            get
            {
                return Color.A;
            }
        }


        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Draws a rectangle over the menu item if selected.
        /// </summary>
        /// <param name="parentOverlay"></param>
        public override void DebugDraw(GameScreen parentOverlay)
        {

            if (Selected)
                parentOverlay.DrawTexture(GUIObject.BlankTexture, Left, Top, Width, Height, DebugColor);
        }

        public override void Draw(GameScreen overlay)
        {
            overlay.CurrentSlideType = this.SlideType;
            overlay.CurrentFadeType = this.FadeType;
            int now = MainGame.RealTimeStamp;

            float delta = now - m_TimeStamp;
            // The offset moves left and wraps into 0 to 1: at speed 0.5, with a delta of 100
            // starting from 0, it becomes -0.05 and wraps to 0.95.
            m_ScrollPosX -= m_ScrollSpeedX * (delta) / 1000.0f;
            m_TimeStamp = now;
            while (m_ScrollPosX > 1.0f)
                m_ScrollPosX -= 1.0f;
            while (m_ScrollPosX < 0.0f)
                m_ScrollPosX += 1.0f;

            float newWidthHeightFactor = 1.0f;
            if (Throb != 0)
            {
                // Phase stays within 0 to 1 and reverses at the ends. The size factor is 1 +
                // cos(phase·π)·ThrobMagnitude, so phase 0 gives 1.05, 0.5 gives 1.0 and 1 gives
                // 0.95.
                m_ThrobSize += Throb * delta / 1000.0f;
                if (m_ThrobSize >= 1.0f && Throb > 0)
                    Throb *= -1;
                if (m_ThrobSize <= 0.0f && Throb < 0)
                    Throb *= -1;
                m_ThrobSize = MathHelper.Clamp(m_ThrobSize, 0, 1);
                newWidthHeightFactor = 1.0f + (float)Math.Cos(m_ThrobSize * MathHelper.Pi) * ThrobMagnitude;
                
            }
            
            Vector2 savedPosition = Position;
            // Shifting left and top by half the growth keeps the centre fixed: width 0.2 at factor
            // 1.05 becomes 0.21 and moves left by 0.005.
            overlay.DrawTexture(m_Texture, Left-m_ScrollPosX - Width * (newWidthHeightFactor - 1.0f) / 2, Top -  Height * (newWidthHeightFactor - 1.0f) / 2, Width * newWidthHeightFactor, Height * newWidthHeightFactor, Color);
            if (m_ScrollPosX != 0)
                overlay.DrawTexture(m_Texture, Left + Width - m_ScrollPosX, Top, Width, Height, Color);
            Position = savedPosition;
            base.Draw(overlay);
            // The overlay's slide and fade types are reset so later items do not inherit this
            // item's settings.
            overlay.CurrentSlideType = SlideTypes.DefaultValue;
            overlay.CurrentFadeType = FadeTypes.DefaultValue;
        }


        /// <summary>
        /// Same steps as Draw, with the angle passed to each DrawTexture, but only the slide type
        /// is set. It shares the timestamp and phase with Draw, so calling both in one frame splits
        /// the elapsed time between them.
        /// </summary>
        public void DrawRotated(GameScreen overlay, float angle)
        {
            overlay.CurrentSlideType = this.SlideType;

            int now = MainGame.RealTimeStamp;

            float delta = now - m_TimeStamp;
            m_ScrollPosX -= m_ScrollSpeedX * (delta) / 1000.0f;
            m_TimeStamp = now;
            while (m_ScrollPosX > 1.0f)
                m_ScrollPosX -= 1.0f;
            while (m_ScrollPosX < 0.0f)
                m_ScrollPosX += 1.0f;

            float newWidthHeightFactor = 1.0f;
            if (Throb != 0)
            {
                m_ThrobSize += Throb * delta / 1000.0f;
                if (m_ThrobSize >= 1.0f && Throb > 0)
                    Throb *= -1;
                if (m_ThrobSize <= 0.0f && Throb < 0)
                    Throb *= -1;
                m_ThrobSize = MathHelper.Clamp(m_ThrobSize, 0, 1);
                newWidthHeightFactor = 1.0f + (float)Math.Cos(m_ThrobSize * MathHelper.Pi) * ThrobMagnitude;

            }

            overlay.DrawTexture(m_Texture, Left - m_ScrollPosX - Width * (newWidthHeightFactor - 1.0f) / 2, Top - Height * (newWidthHeightFactor - 1.0f) / 2, Width * newWidthHeightFactor, Height * newWidthHeightFactor, Color, angle);
            if (m_ScrollPosX != 0)
                overlay.DrawTexture(m_Texture, Left + Width - m_ScrollPosX, Top, Width, Height, Color, angle);
            base.Draw(overlay);
            overlay.CurrentSlideType = SlideTypes.DefaultValue;
        }
    }
}
