using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Microsoft.Xna.Framework.GamerServices;
using PRIRATIX;

namespace ELDAREN
{
    internal class DRM
    {
        #region Class Methods
        #region Public Class Methods

        public static bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        public static void ShowPurchasePage(PRIRATIX.VirtualPad pad)
        {
            if (pad is AllPads)
            {
                //not allowed while controlling with all pads, select a specific pad
                pad = PadManager.AllPads.LastPressedPad();
            }

            if (pad == null)
            {
                //If (pad == null) and (all Controllers are disconnected), then a conroller will be chosen automatically.
                //Even if only the keyboard is being used, a GamePad will be selected, so that the message box will be appear.
                pad = PadManager.GetPad(0);
            }
            bool playerSignedIn = false;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == ((XBoxPad) pad).PlayerIndex)
                {
                    playerSignedIn = gamer.Privileges.AllowPurchaseContent;
                }
            }

            if (!playerSignedIn)
            {
                DialogBox.ShowConfirm("Controller must be signed in with an XBox Live account to purchase",
                    new CallBackFunction(GetSignIn));
            }
            else
            {
                try
                {
                    Guide.ShowMarketplace(((XBoxPad) pad).PlayerIndex);
                }
                catch
                {
                }
            }
        }

        public static void Init()
        {
        }

        public static void GetSignIn(Object unused)
        {
            try
            {
                Guide.ShowSignIn(1, true);
            }
            catch
            {
            }
        }
        #endregion
        #endregion
    }
}
