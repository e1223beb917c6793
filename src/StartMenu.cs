/*
 * Runs a timed logo sequence. After 180 frames, or on A or Start, the logo item slides toward (1,
 * 1) while fading to transparent, and the counter restarts. In the second stage, once the trigger
 * fires again, the logo's alpha has reached zero and more than 100 frames have been counted,
 * control passes to MainMenu.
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
    public class StartMenu : Menu
    {
        private const int PRIRATIX_LOGO = 1;

        MenuTransitionSystem m_TransitionSystem = new MenuTransitionSystem();
        int frameCounter;
        bool firstStage = true;

        /************************************************/
        public override void Init()
        {
            base.Init();
        }

        public override void Update()
        {
            base.Update();

            // While inactive, neither the counter nor the transitions advance.
            if (!IsActive())
            {
                return;
            }

            m_TransitionSystem.Update();

            frameCounter++;

            // Check to see if they pressed a button or the timer ran out
            if (ControllingPad.JustPressedButton(Buttons.A)
                || ControllingPad.JustPressedButton(Buttons.Start)
                || frameCounter > (firstStage ? 180 : 210))
            {
                // Item 1 must be a PictureMenuItem; otherwise the as-cast gives null.
                PictureMenuItem priratixLogo = GetItemByID(PRIRATIX_LOGO) as PictureMenuItem;

                if (firstStage)
                {
                    firstStage = false;
                    m_TransitionSystem.Slide(priratixLogo, priratixLogo.Position,
                            new Vector2(1f, 1.0f),
                            Color.Transparent,
                            1.0f);

                    frameCounter = 0;
                }
                else if (priratixLogo.Alpha <= 0 && frameCounter > 100)
                {
                    // Both conditions must hold, so a press before 100 frames or before the fade
                    // finishes is ignored and the check repeats on later frames.
                    SwitchToMenu(new MainMenu());
                }
            }
        }
        /************************************************/
    }
}
