using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    internal class MenuKeyboard
    {
        #region Private Variables

        private static KeyboardState m_PreviousState;
        private static KeyboardState m_CurrentState;

        private static string[,] KeyConvert = 
        { 
            {"D1", "1"}, {"D2", "2"}, {"D3", "3"}, {"D4", "4"}, {"D5", "5"}, {"D6", "6"}, {"D7", "7"}, {"D8", "8"}, {"D9", "9"}, {"D0", "0"}, 
            {"NumPad1", "1"}, {"NumPad2", "2"}, {"NumPad3", "3"}, {"NumPad4", "4"}, {"NumPad5", "5"}, {"NumPad6", "6"}, {"NumPad7", "7"}, {"NumPad8", "8"}, {"NumPad9", "9"}, {"NumPad0", "0"}, 
            {"Space", " "}, {"OemQuotes", "'"}
            
        };
        #endregion

        #region Class Methods

        #region Public Methods

        public static void Update()
        {
            m_PreviousState = m_CurrentState;
            m_CurrentState = Keyboard.GetState();
        }

        /// <summary>
        /// Converts the key to its string representation
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>string version of key</returns>
        public static String ConvertToString(Keys key)
        {
            string strKey = key.ToString();

            for (int i = 0; i < KeyConvert.Length / 2; i++)
            {
                if (strKey.Equals(KeyConvert[i, 0]))
                {
                    strKey = KeyConvert[i, 1];
                    break;
                }
            }

            //explicitly check the shift key incase the convert function was called outside of an Update() call
            //(after an Update() call m_CurrentState.IsKeyDown(Keys.LeftShift) will be the same value as (key == Keys.LeftShift))
            if (!m_CurrentState.IsKeyDown(Keys.LeftShift) && !m_CurrentState.IsKeyDown(Keys.RightShift))
            {
                strKey = strKey.ToLower();
            }

            if (strKey.Length != 1)
            {
                return "";
            }

            return strKey;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            m_PreviousState = m_CurrentState;
        }

        /// <summary>
        /// Gets the typed key.
        /// </summary>
        /// <returns>the key that has been typed since the last Update call</returns>
        public static Keys GetTypedKey()
        {
            foreach (Keys i in m_CurrentState.GetPressedKeys())
            {
                Keys[] pressedKeys = m_PreviousState.GetPressedKeys();

                bool alreadyPressed = false;
                foreach (Keys j in pressedKeys)
                {
                    if (j == i)
                    {
                        alreadyPressed = true;
                        break;
                    }
                }

                if (!alreadyPressed)
                {
                    return i;
                }
            }

            return Keys.None;
        }
        #endregion

        #region Private Methods
        #endregion
        #endregion
    }
}
