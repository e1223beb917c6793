/*
 * Base class for menu screens, holding two kinds of state: static drawing resources shared by
 * every screen, and per-screen fade and slide state. The static resources are a sprite batch,
 * fonts and controller button icons, which InitClass must load before any drawing. FadeIn and
 * FadeOut open a time window on MainGame.RealTimeStamp, and UpdateFade is polled to turn that
 * window into a fade scalar, a slide offset and an alpha. When a fade-out ends, UpdateFade removes
 * the screen from MainGame.ActiveGameScreens and calls OnDoneFadeout. The drawing helpers take
 * positions as fractions of the viewport, shift them by the slide offset, convert them to pixels
 * and scale their alpha by CurrentAlpha. They must run between Draw, which begins the batch, and
 * DrawEnd, which ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX.Debug;

namespace PRIRATIX
{
    /// <summary>
    /// Subclasses supply Init, which runs whenever the screen becomes MainGame.MainGameScreen, and
    /// Update; fading, sliding and the drawing helpers are shared here.
    /// </summary>
    public abstract class GameScreen
    {
        #region Public Static Fields
        /// <summary>
        /// One batch is shared by every screen; it stays null until InitClass runs, so any drawing
        /// before then fails.
        /// </summary>
        internal static SpriteBatch spriteBatch;
        public static SpriteFont bigScreenFont;
        public static SpriteFont smallFont;
        internal static SpriteFont defaultFont;
        public static SpriteFont NumberFont;
        public static SpriteFont JerseyFont;

        //these are all just default colors
        public static Color DefaultFontColor = Color.DimGray;
        public static Color DefaultFontColorSelected = Color.White;
        #endregion



        #region Constructor
        /// <summary>
        /// Make a new game screen
        /// </summary>
        protected GameScreen() { }

        /// <summary>
        /// Called by PushOverlay and SwitchToMenu2 right after the screen is made
        /// MainGame.MainGameScreen, so it must ready everything the screen draws or uses.
        /// </summary>
        public abstract void Init();
        public abstract void Update();
        #endregion
        #region private fields
        /// <summary>
        /// Screens start fully faded out, so IsActive returns false until a fade-in completes or
        /// ForceFadeIn is called.
        /// </summary>
        private FadeStatus m_FadeStatus = FadeStatus.FULLY_FADED_OUT;
        /// <summary>
        /// Slide distance in viewport fractions; UpdateFade derives it from the fade scalar, and
        /// 1.0 places content one full screen away from its resting spot.
        /// </summary>
        internal float m_SlideOffset = 1.0f;
        /// <summary>
        /// Pixel offset added to both X and Y of the dark copy drawn behind each string.
        /// </summary>
        private float m_ShadowOffset = 1.5f;
        private float m_FadeStartTime;
        private float m_FadeEndTime;
        /// <summary>
        /// Master fade value; UpdateFade moves it between 0 and the fade-in target, and alpha and
        /// slide offset are derived from it.
        /// </summary>
        internal float m_FadeScalar;
        /// <summary>
        /// Value the interpolation starts from: 0 for a fade-in, and the current scalar for a
        /// fade-out, so fading out from a dimmed 0.5 starts at 0.5 instead of jumping to 1.
        /// </summary>
        private float m_FadeStartValue;
        private float m_CurrentAlpha;
        private float m_FadeTarget;
        /// <summary>
        /// Duration of both fade-ins and fade-outs, and also the delay SwitchToMenu waits before
        /// swapping screens.
        /// </summary>
        public float FadeOutTime = 400; //in milliseconds
        internal bool m_FadeOutSound = true;
        #endregion

        /// <summary>
        /// slides as well
        /// </summary>
        public GUIObject.SlideTypes CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
        /// <summary>
        /// When set to AlwaysFull, CurrentAlpha reads as 1 whatever the fade state.
        /// </summary>
        public GUIObject.FadeTypes CurrentFadeType = GUIObject.FadeTypes.DefaultValue;

        internal float CurrentAlpha
        {
            // Only reads are overridden for AlwaysFull; the stored value keeps tracking the fade,
            // so switching the type back shows the real fade level again.
            get { return this.CurrentFadeType == GUIObject.FadeTypes.AlwaysFull ? 1.0f : this.m_CurrentAlpha; }
            set { this.m_CurrentAlpha = value; }
        }
        public float SlideOffset
        {
            get { return this.m_SlideOffset; }
            set { this.m_SlideOffset = value; }
        }
        public float ShadowOffset
        {
            get { return this.m_ShadowOffset; }
            set { this.m_ShadowOffset = value; }
        }

        /// <summary>
        /// Maps the Font choice to a loaded font: Medium gives NumberFont, and DefaultValue or any
        /// other value falls through to defaultFont.
        /// </summary>
        internal static SpriteFont GetFont(Font font)
        {
            if (font == Font.Big)
                return bigScreenFont;
            if (font == Font.Small)
                return smallFont;
            if (font == Font.Medium)
                return NumberFont;
            return defaultFont;
        }

        #region Rendering utility methods
        /// <summary>
        /// Makes a few fonts and other stuff.
        /// </summary>
        public static void InitClass()
        {
            // Needs Graphics.GFXDevice and ContentCacher to be ready; calling it again rebuilds
            // the icon dictionary from scratch, so the Add calls below never meet existing keys.
            GameScreen.spriteBatch = new SpriteBatch(Graphics.GFXDevice);
            GameScreen.defaultFont = ContentCacher.GetFont("Fonts/CitaroVoor");
            GameScreen.NumberFont = ContentCacher.GetFont("Fonts/NilandSmall");
            GameScreen.bigScreenFont = ContentCacher.GetFont("Fonts/BigFont");
            GameScreen.smallFont = ContentCacher.GetFont("Fonts/LucidaConsole");
            GameScreen.JerseyFont = ContentCacher.GetFont("Fonts/IDTagFont");
            GUIObject.BlankTexture = ContentCacher.GetTexture("white");
            // Keys are the single characters written after '~' in strings drawn by
            // DrawStringExtra; each maps to a controller button image.
            m_ButtonIconMap = new Dictionary<string, Texture2D>();
            m_ButtonIconMap.Add("A", ContentCacher.GetTexture("GUI/xbox/buttonA"));
            m_ButtonIconMap.Add("B", ContentCacher.GetTexture("GUI/xbox/buttonB"));
            m_ButtonIconMap.Add("R",ContentCacher.GetTexture("GUI/xbox/buttonRS"));
            m_ButtonIconMap.Add("L", ContentCacher.GetTexture("GUI/xbox/buttonLS"));
            m_ButtonIconMap.Add("Y",ContentCacher.GetTexture("GUI/xbox/buttonY"));
            m_ButtonIconMap.Add("S",ContentCacher.GetTexture("GUI/xbox/buttonStart"));
            m_ButtonIconMap.Add("X",ContentCacher.GetTexture("GUI/xbox/buttonX"));
            m_ButtonIconMap.Add("<",ContentCacher.GetTexture("GUI/xbox/buttonLT"));
            m_ButtonIconMap.Add(">",ContentCacher.GetTexture("GUI/xbox/buttonRT"));
            m_ButtonIconMap.Add("{", ContentCacher.GetTexture("GUI/xbox/buttonLB"));
            m_ButtonIconMap.Add("}", ContentCacher.GetTexture("GUI/xbox/buttonRB"));
        }

        /// <summary>
        /// Static and shared by all screens; filled only by InitClass.
        /// </summary>
        private static Dictionary<string, Texture2D> m_ButtonIconMap;

        public enum FadeStatus { FADING_IN, FADING_OUT, FULLY_FADED_OUT, FULLY_FADED_IN };
        public enum Font { Big, Small, Medium, DefaultValue };
        /// <summary>
        /// Begins rendering process
        /// </summary>
        public virtual void Draw()
        {
            // Immediate sort mode with non-premultiplied blending matches the helpers below, which
            // build colors with straight alpha. Subclasses that override Draw need this Begin
            // before drawing and a matching DrawEnd afterwards.
            GameScreen.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        }


        /// <summary>
        /// Exposes the shared static batch, so every screen gets the same instance.
        /// </summary>
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        public void DrawEnd()
        {
            spriteBatch.End();
        }

        /// <summary>
        /// Fades this menu away over time
        /// </summary>
        public void FadeOut()
        {
            // Completion is detected later by UpdateFade, which removes the screen from the active
            // list; nothing is removed here.
            m_FadeStatus = FadeStatus.FADING_OUT;
            this.m_FadeStartTime = MainGame.RealTimeStamp;
            m_FadeEndTime = m_FadeStartTime + FadeOutTime;
            m_FadeStartValue = m_FadeScalar;
        }

        /// <summary>
        /// Fades this menu in over time
        /// </summary>
        public void FadeIn()
        {
            // A full fade-in reaches a scalar of 1.0 after FadeOutTime milliseconds.
            FadeIn(1.0f);
        }

        /// <summary>
        /// Immediately Forces it to full fade in
        /// </summary>
        public void ForceFadeIn()
        {
            // Skips the timed fade and ignores any dim target by going straight to 1; the slide
            // offset is not touched here, but the next UpdateFade recomputes it as 0.
            this.m_FadeStatus = FadeStatus.FULLY_FADED_IN;
            this.m_FadeScalar = 1.0f;
            this.CurrentAlpha = 1.0f;

        }

        /// <summary>
        /// Fades this menu in over time to some low target
        /// </summary>
        /// <param name="target">between 0 and 1.  Used for dimming screens?</param>
        public void FadeIn(float target)
        {
            // The target sets the final scalar, so FadeIn(0.5f) ends at half opacity and a slide
            // offset of (1 - 0.5)^2 = 0.25.
            m_FadeStatus = FadeStatus.FADING_IN;
            this.m_FadeStartTime = MainGame.RealTimeStamp;
            m_FadeEndTime = m_FadeStartTime + FadeOutTime;
            // Always starts from 0 rather than the current scalar, so fading in a screen that is
            // partly visible first drops it to transparent.
            m_FadeStartValue = 0;
            m_FadeTarget = target;
        }

        /// <summary>
        /// Somewhat misleading name.  Updates both fade and slide
        /// this also checks to see if a screen is done fading out 
        /// or fully faded in, etc.
        /// </summary>
        internal void UpdateFade()
        {
            // Real time is used, so fades keep running at a steady speed independent of game time.
            float currTime = MainGame.RealTimeStamp;
            float fadePercent = 0;
            if (m_FadeStatus == FadeStatus.FADING_IN)
            {
                // The strict comparison means a frame landing exactly on the end time still
                // interpolates, which gives the target value anyway.
                if (currTime > m_FadeEndTime)
                {
                    m_FadeStatus = FadeStatus.FULLY_FADED_IN;
                    m_FadeScalar = m_FadeTarget;
                }
                else
                {

                    // Linear interpolation; for example, with start 0, target 1 and 400 ms, a call
                    // 100 ms in gives 0.25.
                    fadePercent = (currTime - m_FadeStartTime) / (m_FadeEndTime - m_FadeStartTime);
                    m_FadeScalar = this.m_FadeStartValue * (1 - fadePercent) + fadePercent * this.m_FadeTarget;
                }
            }
            // A separate if rather than else-if; the fade-in block above never sets FADING_OUT, so
            // at most one block changes the scalar per call.
            if (m_FadeStatus == FadeStatus.FADING_OUT)
            {
                if (currTime > m_FadeEndTime)
                {
                    m_FadeStatus = FadeStatus.FULLY_FADED_OUT;
                    m_FadeScalar = 0;

                    // The screen is removed before OnDoneFadeout runs, so overrides see it already
                    // out of MainGame.ActiveGameScreens.
                    MainGame.ActiveGameScreens.Remove(this);
                    this.OnDoneFadeout();
                }
                else
                {
                    // The remaining fraction of the window is scaled by the start value; for
                    // example, start 0.5 and 200 ms into 400 ms gives 0.5 * 0.5 = 0.25.
                    m_FadeScalar = 1 - (currTime - m_FadeStartTime) / (m_FadeEndTime - m_FadeStartTime);
                    m_FadeScalar = this.m_FadeStartValue * m_FadeScalar;
                }
            }
            // Squaring makes the slide ease in: a scalar of 0.5 gives an offset of 0.25, and a
            // scalar of 1 gives 0, the resting position.
            m_SlideOffset = 1 - m_FadeScalar;
            m_SlideOffset *= m_SlideOffset;

            // Written to the backing field, bypassing the property; AlwaysFull only changes what
            // CurrentAlpha reads.
            m_CurrentAlpha = m_FadeScalar;
        }

        public FadeStatus GetFadeStatus()
        {
            return m_FadeStatus;
        }

        public virtual void OnDoneFadeout()
        {
            
        }

        /// <summary>
        /// Returns true if the screen is either fading in or out
        /// </summary>
        /// <returns></returns>
        public bool IsFading()
        {
            // Both resting states count as not fading; FADING_IN and FADING_OUT return true.
            if (m_FadeStatus == FadeStatus.FULLY_FADED_IN)
                return false;
            if (m_FadeStatus == FadeStatus.FULLY_FADED_OUT)
                return false;
            return true;
        }
        /// <summary>
        /// Returns true if the screen is still indexed
        /// and visible
        /// </summary>
        /// <returns></returns>
        public bool IsActive()
        {
            // While a DialogBox or LoadingBox is the main screen, every other screen reports
            // inactive, so only the box reacts to input.
            if ((MainGame.MainGameScreen is DialogBox) || (MainGame.MainGameScreen is LoadingBox))
            {
                //only allow the current screen to process usual things such as slidedown nav.
                if (MainGame.MainGameScreen != this)
                    return false;
            }
            // Besides that gate, only a screen that has finished fading in is active; a fading or
            // faded-out screen is not.
            if (m_FadeStatus == FadeStatus.FULLY_FADED_IN)
                return true;
            return false;
        }

        /// <summary>
        /// Fades this screen out and, after FadeOutTime in real time, hands obj to SwitchToMenu2,
        /// so the swap happens about when the fade ends.
        /// </summary>
        public void SwitchToMenu(object obj)
        {
            this.FadeOut();
            EventScheduler.ScheduleFunctionRealTime(SwitchToMenu2, obj, FadeOutTime);
        }

        /// <summary>
        /// Makes gs the main screen and initialises it at once, with no fade-out of the current
        /// screen and no delay.
        /// </summary>
        public void PushOverlay(GameScreen gs)
        {
            MainGame.MainGameScreen = gs;
            gs.Init();
        }

        internal void SwitchToMenu2(object obj)
        {
            // Anything that is not a GameScreen is reported through ErrorHandler and the main
            // screen is left unchanged.
            if (!(obj is GameScreen))
            {
                ErrorHandler.Error("expected gamescreen");
                return;
            }
            MainGame.MainGameScreen = (GameScreen)obj;
            // This assumes that the .Activate function correctly invalidates
            //and readies every item to be displayed/used.
            MainGame.MainGameScreen.Init();
        }

        /// <summary>
        /// White leaves the texture colors as they are; only the fade alpha can change opacity.
        /// </summary>
        public void DrawTexture(Texture2D txt, float x, float y, float width, float height)
        {
            DrawTexture(txt, x, y, width, height, Color.White);
        }

        /// <summary>
        /// Alpha is applied as the color's alpha and is later multiplied by CurrentAlpha, so 0.5 at
        /// a fade of 0.5 gives 25% opacity.
        /// </summary>
        public void DrawTexture(Texture2D txt, float x, float y, float width, float height, float Alpha)
        {
            DrawTexture(txt, x, y, width, height, new Color(1f, 1f, 1f, Alpha));
        }

        /// <summary>
        /// Rotates about the texture's center, given in texture pixels. Unlike the overload without
        /// an angle, this one does not force alpha to 1 for the DefaultValue fade type.
        /// </summary>
        public void DrawTexture(Texture2D txt, float x, float y, float width, float height, Color color, float angle)
        {
            SlideEffect(ref x, ref y);
            float alpha = CurrentAlpha;
            // Each edge is rounded on its own and the width taken as the difference, so touching
            // rectangles share pixel edges; for example, at 1280 wide, x 0.1 and width 0.25 give
            // left 128, right 448 and width 320.
            int left = (int)(Graphics.GFXDevice.Viewport.Width * x + 0.5f);
            int pixelWidth = (int)(Graphics.GFXDevice.Viewport.Width * (x + width) + 0.5f) - left;
            int top = (int)(Graphics.GFXDevice.Viewport.Height * y + 0.5f);
            int pixelHeight = (int)(Graphics.GFXDevice.Viewport.Height * (y + height) + 0.5f) - top;
            spriteBatch.Draw(txt, new Rectangle(left, top, pixelWidth, pixelHeight), null,
                new Color(color.R, color.G, color.B, (byte)(color.A * alpha)), angle,
                new Vector2(txt.Width / 2, txt.Height / 2), SpriteEffects.None, 0f);
        }

        public void DrawTexture(Texture2D txt, float x, float y, float width, float height, Color color)
        {
            SlideEffect(ref x, ref y);
            float alpha = CurrentAlpha;
            // With the fade type AlwaysFull or left at DefaultValue, this overload draws at full
            // opacity; only other fade types follow the screen's fade.
            if (CurrentFadeType == GUIObject.FadeTypes.AlwaysFull || CurrentFadeType == GUIObject.FadeTypes.DefaultValue)
                alpha = 1f;
            int left = (int)(Graphics.GFXDevice.Viewport.Width * x + 0.5f);
            int pixelWidth = (int)(Graphics.GFXDevice.Viewport.Width * (x + width) + 0.5f) - left;
            int top = (int)(Graphics.GFXDevice.Viewport.Height * y + 0.5f);
            int pixelHeight = (int)(Graphics.GFXDevice.Viewport.Height * (y + height) + 0.5f) - top;
            spriteBatch.Draw(txt, new Rectangle(left, top, pixelWidth, pixelHeight),
                new Color(color.R, color.G, color.B, (byte)(color.A * alpha)));
        }

        /// <summary>
        /// Fits a picture inside the given pixel box (based on a 1280x720 screen)
        /// while keeping its aspect ratio.
        /// </summary>
        public void ReSizePic(PictureMenuItem pic, int maxX, int maxY)
        {
            // Compares shapes and fills the limiting side; for example, a 400x200 box and a
            // 100x100 picture take the height branch, giving height 200/720 and width 200/1280, a
            // 200x200 pixel square on a 1280x720 screen.
            float boxRatio = (float)maxX / (float)maxY;
            float picRatio = (float)pic.ActualTexture.Width / (float)pic.ActualTexture.Height;
            if (picRatio < boxRatio)
            {
                pic.Height = maxY / 720f;
                pic.Width = pic.Height * pic.ActualTexture.Width / pic.ActualTexture.Height * 720f / 1280f;
            }
            else
            {
                pic.Width = maxX / 1280f;
                pic.Height = pic.Width * pic.ActualTexture.Height / pic.ActualTexture.Width * 1280f / 720f;
            }
        }

        /// <summary>
        /// Draws only the sourceRectangle part of the texture, stretched to the target area.
        /// </summary>
        public void DrawTexture(Texture2D txt, float x, float y, float width, float height, Color color, Rectangle sourceRectangle)
        {
            SlideEffect(ref x, ref y);
            float alpha = CurrentAlpha;
            int left = (int)(Graphics.GFXDevice.Viewport.Width * x + 0.5f);
            int pixelWidth = (int)(Graphics.GFXDevice.Viewport.Width * (x + width) + 0.5f) - left;
            int top = (int)(Graphics.GFXDevice.Viewport.Height * y + 0.5f);
            int pixelHeight = (int)(Graphics.GFXDevice.Viewport.Height * (y + height) + 0.5f) - top;
            spriteBatch.Draw(txt, new Rectangle(left, top, pixelWidth, pixelHeight), sourceRectangle,
                new Color(color.R, color.G, color.B, (byte)(color.A * alpha)));
        }

        /// <summary>
        /// Draws a string where each '~' is followed by a key into the button icon map,
        /// which is drawn as an icon in place.
        /// </summary>
        public void DrawStringExtra(string label, float x, float y, SpriteFont fontToUse, Color color)
        {
            // The pixel position is kept free of slide because the text pieces go through
            // DrawString, which applies the slide itself; the slide is added separately only to
            // the icons.
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            fontToUse.MeasureString(label);
            // For example, "Press ~A to go" splits into "Press " and "A to go": the first
            // character of each later part picks an icon and the rest is text.
            string[] parts = label.Split('~');
            DrawString(parts[0], x, y, fontToUse, color);
            position.X += fontToUse.MeasureString(parts[0]).X;

            float slideX = 0f;
            float slideY = 0f;
            SlideEffect(ref slideX, ref slideY);
            slideX *= Graphics.GFXDevice.Viewport.Width;
            slideY *= Graphics.GFXDevice.Viewport.Height;
            try
            {
                for (int i = 1; i < parts.Length; i++)
                {
                    // A key missing from the map, or an empty part such as one from "~~", throws;
                    // the catch below then ends drawing of the remaining parts without reporting.
                    Texture2D icon = m_ButtonIconMap[parts[i].Substring(0, 1)];
                    int textStart = 1;
                    if (icon != null)
                    {
                        // Icons are drawn at their native pixel size and raised by 60% of their
                        // height so they line up with text drawn centered on y.
                        spriteBatch.Draw(icon, new Rectangle((int)(position.X + slideX), (int)(position.Y - icon.Height * 6 / 10 + slideY), icon.Width, icon.Height), new Color(1f, 1f, 1f, CurrentAlpha));
                        position.X += icon.Width;
                        // When the label starts with an icon and a space follows the key, the
                        // space is replaced by a fixed 6-pixel gap.
                        if (parts[i].Length > 1 && parts[i][1] == ' ' && parts[0].Length == 0)
                        {
                            textStart = 2;
                            position.X += 6f;
                        }
                    }
                    // The position is converted back to viewport fractions because DrawString
                    // expects fractions and adds the slide offset again.
                    DrawString(parts[i].Substring(textStart), position.X / Graphics.GFXDevice.Viewport.Width, position.Y / Graphics.GFXDevice.Viewport.Height, fontToUse, color);
                    position.X += fontToUse.MeasureString(parts[i].Substring(textStart)).X;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Offsets are in viewport fractions; Left and Top move content up or left, Bottom moves it
        /// down, None leaves it in place, and any other type, including DefaultValue, moves it
        /// right.
        /// </summary>
        private void SlideEffect(ref float x, ref float y)
        {
            switch (CurrentSlideType)
            {
                case GUIObject.SlideTypes.Left:
                    x -= m_SlideOffset;
                    break;
                case GUIObject.SlideTypes.Top:
                    y -= m_SlideOffset;
                    break;
                case GUIObject.SlideTypes.Bottom:
                    y += m_SlideOffset;
                    break;
                case GUIObject.SlideTypes.None:
                    break;
                default:
                    x += m_SlideOffset;
                    break;
            }
        }

        public void DrawString(string label, float x, float y, SpriteFont fontToUse, Color color)
        {
            // Null and empty labels draw nothing.
            if (label == null || label.Length <= 0)
                return;
            // DrawStringExtra passes only '~'-free pieces back into this method, so this branch
            // cannot recurse again.
            if (label.Contains("~"))
            {
                DrawStringExtra(label, x, y, fontToUse, color);
                return;
            }
            SlideEffect(ref x, ref y);
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            Vector2 origin = fontToUse.MeasureString(label);
            // The origin is the left edge at half the text height, so y marks the vertical middle
            // of the line.
            origin.Y /= 2f;
            origin.X = 0f;
            // The shadow is drawn first so it sits behind the text, in black at 40% of the text's
            // alpha.
            spriteBatch.DrawString(fontToUse, label, position + new Vector2(m_ShadowOffset, m_ShadowOffset), new Color(0, 0, 0, (int)(byte)(color.A * CurrentAlpha * 0.4f)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontToUse, label, position, new Color(color.R, color.G, color.B, (byte)(color.A * CurrentAlpha)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
        }

        public void DrawString(string label, float x, float y)
        {
            DrawString(label, x, y, defaultFont);
        }

        public void DrawString(string label, float x, float y, SpriteFont font)
        {
            DrawString(label, x, y, font, DefaultFontColor);
        }

        public void DrawRightJustifiedString(string label, float x, float y)
        {
            DrawRightJustifiedString(label, x, y, defaultFont, DefaultFontColor);
        }

        public void DrawRightJustifiedString(string label, float x, float y, SpriteFont font)
        {
            DrawRightJustifiedString(label, x, y, font, DefaultFontColor);
        }

        public void DrawRightJustifiedString(string label, float x, float y, SpriteFont fontToUse, Color color)
        {
            if (label == null)
                return;
            SlideEffect(ref x, ref y);
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            // The origin is the full text width, so x marks the right edge; y is the vertical
            // middle.
            Vector2 origin = fontToUse.MeasureString(label);
            origin.Y /= 2f;
            // Opacity here is built from 255 and CurrentAlpha, so the alpha of the color passed in
            // has no effect.
            spriteBatch.DrawString(fontToUse, label, position + new Vector2(m_ShadowOffset, m_ShadowOffset), new Color(0, 0, 0, (int)(byte)(255f * CurrentAlpha * 0.4f)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontToUse, label, position, new Color(color.R, color.G, color.B, (byte)(255f * CurrentAlpha)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
        }

        public void DrawCenteredString(string label, float x, float y, SpriteFont fontToUse, Color color)
        {
            DrawCenteredString(label, x, y, fontToUse, color, Graphics.FontScale);
        }

        /// <summary>
        /// The scale applies to both the shadow and the text, but the shadow offset stays fixed in
        /// pixels.
        /// </summary>
        public void DrawCenteredString(string label, float x, float y, SpriteFont fontToUse, Color color, float scale)
        {
            if (label == null)
                return;
            SlideEffect(ref x, ref y);
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            // Half the measured size makes (x, y) the center of the text.
            Vector2 origin = fontToUse.MeasureString(label) / 2f;
            spriteBatch.DrawString(fontToUse, label, position + new Vector2(m_ShadowOffset, m_ShadowOffset), new Color(0, 0, 0, (int)(byte)(color.A * CurrentAlpha * 0.4f)), 0f, origin, scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontToUse, label, position, new Color(color.R, color.G, color.B, (byte)(color.A * CurrentAlpha)), 0f, origin, scale, SpriteEffects.None, 0f);
        }

        public void DrawStringLeftBottom(string label, float x, float y, SpriteFont fontToUse, Color color, float scale)
        {
            if (label == null)
                return;
            SlideEffect(ref x, ref y);
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            // X of 0 anchors the left edge, and 90% of the height puts y near the bottom of the
            // text.
            Vector2 origin = fontToUse.MeasureString(label);
            origin.X = 0f;
            origin.Y *= 0.9f;
            spriteBatch.DrawString(fontToUse, label, position + new Vector2(m_ShadowOffset, m_ShadowOffset), new Color(0, 0, 0, (int)(byte)(color.A * CurrentAlpha * 0.4f)), 0f, origin, scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontToUse, label, position, new Color(color.R, color.G, color.B, (byte)(color.A * CurrentAlpha)), 0f, origin, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// StringBuilder version for text that changes often; it does no '~' icon handling, and
        /// like the right-justified version it takes opacity from CurrentAlpha alone.
        /// </summary>
        public void DrawCenteredString(StringBuilder label, float x, float y, SpriteFont fontToUse, Color color)
        {
            if (label == null)
                return;
            SlideEffect(ref x, ref y);
            Vector2 position = new Vector2(Graphics.GFXDevice.Viewport.Width * x, Graphics.GFXDevice.Viewport.Height * y);
            Vector2 origin = fontToUse.MeasureString(label) / 2f;
            spriteBatch.DrawString(fontToUse, label, position + new Vector2(m_ShadowOffset, m_ShadowOffset), new Color(0, 0, 0, (int)(byte)(255f * CurrentAlpha * 0.4f)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontToUse, label, position, new Color(color.R, color.G, color.B, (byte)(255f * CurrentAlpha)), 0f, origin, Graphics.FontScale, SpriteEffects.None, 0f);
        }

        public void DrawCenteredString(string label, float x, float y, SpriteFont fontToUse)
        {
            DrawCenteredString(label, x, y, fontToUse, DefaultFontColor);
        }

        public void DrawCenteredString(string label, float x, float y)
        {
            DrawCenteredString(label, x, y, defaultFont);
        }

        #endregion

        /// <summary>
        /// Empty hook that screens can override to read their settings.
        /// </summary>
        public virtual void LoadSettings() { }
    }

}
