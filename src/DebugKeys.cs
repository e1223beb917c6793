/*
 * Keeps previous and current snapshots of the keyboard and of the player-two gamepad, and answers
 * edge and level queries by comparing them. Both pairs are read from Keyboard.GetState and
 * GamePad.GetState when the class is first initialized.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PRIRATIX
{
    class DebugKeys
    {
        /// <summary>
        /// The previous and current fields start from identical readings. WasKeyPressed and
        /// WasButtonPressed therefore return false until the two snapshots differ.
        /// </summary>
        static KeyboardState m_previousKeyboardState = Keyboard.GetState();
        static KeyboardState m_currentKeyboardState = Keyboard.GetState();
        static GamePadState m_previousGamePadState = GamePad.GetState(PlayerIndex.Two);
        static GamePadState m_currentGamePadState = GamePad.GetState(PlayerIndex.Two);

        /// <summary>
        /// True on the release edge: the key is up now and was down before. A key that is still
        /// held returns false.
        /// </summary>
        static public bool WasKeyPressed(Keys key)
        {
            return (m_currentKeyboardState.IsKeyUp(key) &&
                    m_previousKeyboardState.IsKeyDown(key));
        }

        static public bool IsKeyPressed(Keys key)
        {
            return (m_currentKeyboardState.IsKeyDown(key));
        }        

        /// <summary>
        /// Same release-edge test as WasKeyPressed, applied to the player-two gamepad buttons.
        /// </summary>
        static public bool WasButtonPressed(Buttons btn)
        {
            return (m_currentGamePadState.IsButtonUp(btn) &&
                    m_previousGamePadState.IsButtonDown(btn));
        }

        static public void UpdateDebugInput()
        {
        }
    }
}
