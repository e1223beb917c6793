/*
 * Main menu screen. Init finds the tooltip label and shows the purchase button in trial mode.
 * Update hides that button once the game is no longer a trial. While the menu is active, Update
 * also resets save devices after an error, reselects when the selected item is hidden and copies
 * its tooltip into the label. The handlers ignore their argument and switch menus, open the
 * purchase page or exit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace PRIRATIX
{
    public class MainMenu : Menu
    {
        private Label m_ToolTipLabel;
        private const int TOOL_TIP_LABEL = 1;
        private const int PURCHASE_BUTTON = 2;

        public override void Init() {
            base.Init();

            m_ToolTipLabel = GetItemByID(TOOL_TIP_LABEL) as Label;
            
            if(Guide.IsTrialMode) {
                GetItemByID(PURCHASE_BUTTON).Show(); 
            }
        }

        public override void Update() {
            base.Update();

            // Runs before the active check, so the button hides after a purchase even when this
            // menu is not active.
            if(!Guide.IsTrialMode) {
                GetItemByID(PURCHASE_BUTTON).Hide();
            }

            if(!IsActive()) {
                return;
            }


            if(SaveGame.HasDeviceError) {
                SaveGame.ResetDevices();
            }

            // Prevents the cursor from resting on an item that has been hidden, such as the
            // purchase button.
            if(SelectedObject != null &&
              !SelectedObject.Visible) {
              SelectFirstItem();
            }
 
            if(SelectedObject != null && m_ToolTipLabel != null) {
              m_ToolTipLabel.Caption = SelectedObject.ToolTip;
            }
        }

        public void OnBuy(object obj) {
          ELDAREN.DRM.ShowPurchasePage(ControllingPad);
        }


        public void OnCredits(object obj) {
          SwitchToMenu(new CreditsMenu());
        }

        public void OnExhibition(object obj) {
          // Clears any existing match so that exhibition setup starts empty.
          MatchState.CurrentMatch = null;
          SwitchToMenu(new PickTeamsMenu());
        }

        public void OnLeague(object obj) {
            if(Guide.IsTrialMode) {
               // In trial mode, league play shows a notice and stays on this menu.
               DialogBox.ShowConfirm("League play is only available in the full version of the game.", (CallBackFunction)null);
               return;
            }
            SwitchToMenu(new LoadGameMenu());
        }

        public void OnViewControls(object obj) {
          SwitchToMenu(new ControlsMenu((Menu)this));
        }

        public void OnQuit(object obj) {
          MainGame.Get().Exit();
        }

    }
}
