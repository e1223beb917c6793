/*
 * Two static screens that only wait for accept or back on the controlling pad. Credits always
 * return to a new MainMenu, while controls go to whichever menu was given at construction.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    /// <summary>
    /// the menu for the credits to the game
    /// </summary>
    public class CreditsMenu : Menu
    {
        #region Public Class Methods

        /// <summary>
        /// Watches for A button presses to leave the credits menu
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (!IsActive()) return;

            if (ControllingPad.JustPressed(Actions.MENU_ACCEPT) ||
                ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                SwitchToMenu(new MainMenu());
            }
        }
        #endregion
    }

    public class ControlsMenu : Menu
    {
        private Menu nextMenu;

        public ControlsMenu(Menu NextMenu)
        {
            this.nextMenu = NextMenu;
        }

        /// <summary>
        /// This constructor leaves nextMenu null, which is what Update then passes to SwitchToMenu.
        /// </summary>
        public ControlsMenu()
        {

        }

        public override void Init()
        {
            base.Init();
        }

        #region Public Class Methods

        public override void Update()
        {
            base.Update();

            if (!IsActive()) return;

            if (ControllingPad.JustPressed(Actions.MENU_ACCEPT) ||
                ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                // Returns to the menu supplied at construction instead of a fixed one.
                SwitchToMenu(nextMenu);
            }

        }

        #endregion
    }
}
