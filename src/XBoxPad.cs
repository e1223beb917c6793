using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace PRIRATIX
{
    public class XBoxPad : VirtualPad
    {
        //Time until we remove from buffer
        private const float REMOVE_TIME = 500f;
        #region Private Fields
        private PlayerIndex m_PlayerIndex;
        //values are only guarenteed to be updated after a call to Update.
        private Vector2 m_LeftStick;
        private Vector2 m_RightStick;
        private Vector2 m_PreviousLeftStick;
        private Vector2 m_PreviousRightStick;
        //the PREVIOUS GamePadState and the CURRENT GamePadState, updated after every call to Update;
        private GamePadState m_currentGamePadState;
        private GamePadState m_previousGamePadState;
        #endregion//Private Fields

        #region Public Properties
        public override bool IsConnected
        {
            get
            {
                return m_currentGamePadState.IsConnected;
            }
        }
        //The gamer tag of the connected gamer.
        public override string GamerName
        {
            get
            {
                foreach (Microsoft.Xna.Framework.GamerServices.SignedInGamer a in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
                {
                    if (a.PlayerIndex == PlayerIndex)
                        return a.Gamertag;
                }

                switch (PlayerIndex)
                {
                    case PlayerIndex.One:
                        return "Player 1";
                    case PlayerIndex.Two:
                        return "Player 2";
                    case PlayerIndex.Three:
                        return "Player 3";
                    case PlayerIndex.Four:
                        return "Player 4";
                    default:
                        return Strings.Blank;
                }
            }
        }
        public override Microsoft.Xna.Framework.GamerServices.SignedInGamer SignedInGamer
        {
            get
            {
                foreach (Microsoft.Xna.Framework.GamerServices.SignedInGamer a in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
                {
                    if (a.PlayerIndex == PlayerIndex)
                        return a;
                }

                return base.SignedInGamer;
            }
        }
        public static List<VirtualPad> CheckForPads()
        {
            List<VirtualPad> returnVal = new List<VirtualPad>();
            GamePad.GetState(PlayerIndex.One);
            returnVal.Add(m_Pad1);
            GamePad.GetState(PlayerIndex.Two);
            returnVal.Add(m_Pad2);
            GamePad.GetState(PlayerIndex.Three);
            returnVal.Add(m_Pad3);
            GamePad.GetState(PlayerIndex.Four);
            returnVal.Add(m_Pad4);
            return returnVal;
        }
        public PlayerIndex PlayerIndex
        {
            get { return m_PlayerIndex; }
        }


        //gets the current pressure of the left trigger. In range [0,1];
        public override float LeftTrigger
        {
            get
            {
                return m_currentGamePadState.Triggers.Left;
            }
        }
        //gets the current pressure of the right trigger. In range [0,1];
        public override float RightTrigger
        {
            get
            {
                return m_currentGamePadState.Triggers.Right;
            }
        }
        #endregion//Public Properties
        //the list of button presses
        private List<ButtonPress> m_ButtonQueue = new List<ButtonPress>(100);
        //singleton Pads
        private static XBoxPad m_Pad1 = new XBoxPad(PlayerIndex.One);
        private static XBoxPad m_Pad2 = new XBoxPad(PlayerIndex.Two);
        private static XBoxPad m_Pad3 = new XBoxPad(PlayerIndex.Three);
        private static XBoxPad m_Pad4 = new XBoxPad(PlayerIndex.Four);

        //Maps an action to a button
        private Buttons[] m_actionMap = new Buttons[NUM_ACTIONS];
        //The buttons to cue
        private static Buttons[] m_ButtonsToCue = new Buttons[]  {Buttons.A,Buttons.B,Buttons.X,Buttons.Y,
                                                                Buttons.RightTrigger,Buttons.LeftTrigger,Buttons.RightThumbstickUp, Buttons.RightThumbstickDown,Buttons.RightThumbstickRight, Buttons.RightThumbstickLeft};

        #region Public Nested Structs
        //Represents a button press and the time it occured.
        private struct ButtonPress
        {
            public ButtonPress(Buttons btn, float timestamp)
            {
                Button = btn;
                TimeStamp = timestamp;
            }
            public float TimeStamp;
            public Buttons Button;
        }
        #endregion//Public Nested Structs
        #region Constructors
        public XBoxPad(PlayerIndex playerIndex)
        {
            m_PlayerIndex = playerIndex;


            //Update the action button
            m_actionMap[(int)Actions.MENU_ACCEPT] = Buttons.A;
            m_actionMap[(int)Actions.MENU_BACK] = Buttons.B;
            m_actionMap[(int)Actions.MENU_BUTTON_3] = Buttons.X;
            m_actionMap[(int)Actions.LIGHT] = Buttons.A;
            m_actionMap[(int)Actions.HEAVY] = Buttons.B;
            m_actionMap[(int)Actions.JUMP] = Buttons.Y;
            m_actionMap[(int)Actions.PAUSE] = Buttons.Start;
            m_currentGamePadState = GamePad.GetState(m_PlayerIndex);
            m_previousGamePadState = m_currentGamePadState;

        }
        #endregion
        #region Methods

        public override Vector2 LeftStick
        {
            get
            {
                return m_LeftStick;
            }
        }
        public override Vector2 RightStick
        {
            get
            {
                return m_RightStick;
            }
        }

        /***********************************************************************/
        /// <summary>
        /// Called once per frame, updates all properties of the pad and its buttons. Put this in the game update loop for
        /// each pad
        /// </summary>
        public override void Update()
        {
            m_previousGamePadState = m_currentGamePadState;
            m_currentGamePadState = GamePad.GetState(m_PlayerIndex);
            m_PreviousLeftStick = m_LeftStick;
            m_PreviousRightStick = m_RightStick;
            if (m_currentGamePadState.IsConnected)
            {
                m_LeftStick = m_currentGamePadState.ThumbSticks.Left;
                m_LeftStick.Y *= -1;
                m_RightStick = m_currentGamePadState.ThumbSticks.Right;

                //flip the sticks axis for convenience.
                m_RightStick.Y *= -1;
            }
            else
            {
                m_LeftStick=m_RightStick=Vector2.Zero;
            }

            if (MainGame.ElapsedTime > 0)
            {
                //update the buffer with the most recent button presses
                foreach (Buttons a in m_ButtonsToCue)
                {
                    if (JustPressedButton(a))
                        m_ButtonQueue.Add(new ButtonPress(a, MainGame.GameTimeStamp));
                }
            }


            //traverse the input queue and remove anything older than REMOVE_TIME
            for (int i = 0; i < m_ButtonQueue.Count; )
            {
                if ((MainGame.GameTimeStamp - m_ButtonQueue[i].TimeStamp) >= REMOVE_TIME)
                    m_ButtonQueue.RemoveAt(i);
                else
                    break;//all elements after this will have a more recent time stamp
            }
        }
        /***********************************************************************/
        /// <summary>
        /// Checks the button buffer. If the button was pressed RECENTLY (defined by REMOVE_TIME) 
        /// it will return true. USE THIS INSTEAD OF JustPressedButton() for actions that need latency.
        /// i.e. When dealing with clicking on the puck
        /// </summary>
        public override bool IsQueued(Buttons btn)
        {
            if (m_ButtonQueue.Count <= 0)
                return false;

            return m_ButtonQueue[0].Button == btn;
        }
        /***********************************************************************/
        /// <summary>
        /// Remove the oldest queued button. Generally used when you want to simulate "Clearing" the input,
        /// i.e. If you're turning the puck and lock it, you don't want that A to be forwarded to the locked body check.
        /// </summary>
        public override void RemoveButtonFromQueue()
        {
            if (m_ButtonQueue.Count > 0)
                m_ButtonQueue.RemoveAt(0);
        }
        public override void ClearButtonQueue()
        {
            m_ButtonQueue.Clear();
        }

        /***********************************************************************/
        /// <summary>
        /// Like JustPressedKey, this is not usually what you want unless low latency is a priority. 
        /// JustPressedButton does a one to one check with the previous and current state of the XBox
        /// window, so if you were too slow, the click wouldn't register. If you need to poll input
        /// with more loose timing use IsQueued() insetad.
        /// </summary>
        public override bool JustPressedButton(Buttons btn)
        {
            return m_previousGamePadState.IsButtonUp(btn) && m_currentGamePadState.IsButtonDown(btn);
        }


        /***********************************************************************/
        /// <summary>
        /// Queries a button to see if it's down
        /// </summary>
        public override bool IsButtonDown(Buttons btn)
        {
            return m_currentGamePadState.IsButtonDown(btn);
        }
        /***********************************************************************/
        /// <summary>
        /// Use this to prevent stuff like double clicking in menus, setting previous to current
        /// (i.e. if you've just pressed down a key in a menu, and immediately enter a new menu, the key will 
        /// appear to be still down, setting previousStates to currentstates guarantees no "Just Presses" immediately
        /// after clicking down on a button)
        /// </summary>
        public override void Clear()
        {
            m_previousGamePadState = m_currentGamePadState;
        }
        /***********************************************************************/
        /// <summary>
        /// Gets the state of an action. This is more up to date than jpk or jrc, which will not be updated until they've been queried during this
        /// pad's update loop. This can cause weird behavior i.e. If we've already moved the cursor down this frame, pressing a down arrow in the gui won't respond until the next frame
        /// </summary>
        public override bool IsDown(Actions action)
        {
            //Map only actionables to controller stuff
            if (action == Actions.MENU_UP)
            {
                if (m_LeftStick.Y < -0.5f)
                    return true;
                if (m_currentGamePadState.DPad.Up == ButtonState.Pressed) return true;
                return false;
            }
            else if (action == Actions.MENU_DOWN)
            {
                if (m_LeftStick.Y > 0.5f)
                    return true;
                else if (m_currentGamePadState.DPad.Down == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_LEFT)
            {
                if (m_LeftStick.X < -0.5f)
                    return true;
                if (m_currentGamePadState.DPad.Left == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_RIGHT)
            {
                if (m_LeftStick.X > 0.5f)
                    return true;
                if (m_currentGamePadState.DPad.Right == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_PREVIOUS)
            {
                GamePadTriggers t = m_currentGamePadState.Triggers;
                if (t.Left > .5f)
                    return true;
            }
            else if (action == Actions.MENU_NEXT)
            {
                if (m_currentGamePadState.Triggers.Right > .5f)
                    return true;
            }
            //all other actions just return the mapped buttons
            Buttons b = m_actionMap[(int)action];
            return m_currentGamePadState.IsButtonDown(b);
        }
        public override bool WasDown(Actions action)
        {
            //Map only actionables to controller stuff
            if (action == Actions.MENU_UP)
            {
                if (m_PreviousLeftStick.Y < -0.5f)
                    return true;
                if (m_previousGamePadState.DPad.Up == ButtonState.Pressed) return true;
                return false;
            }
            else if (action == Actions.MENU_DOWN)
            {
                if (m_PreviousLeftStick.Y > 0.5f)
                    return true;
                else if (m_previousGamePadState.DPad.Down == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_LEFT)
            {
                if (m_PreviousLeftStick.X < -0.5f)
                    return true;
                if (m_previousGamePadState.DPad.Left == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_RIGHT)
            {
                if (m_PreviousLeftStick.X > 0.5f)
                    return true;
                if (m_previousGamePadState.DPad.Right == ButtonState.Pressed)
                    return true;
                return false;
            }
            else if (action == Actions.MENU_PREVIOUS)
            {
                GamePadTriggers t = m_previousGamePadState.Triggers;
                if (t.Left > .5f)
                    return true;
            }
            else if (action == Actions.MENU_NEXT)
            {
                if (m_previousGamePadState.Triggers.Right > .5f)
                    return true;
            }
            //all other actions just return the mapped buttons
            Buttons b = m_actionMap[(int)action];
            return m_previousGamePadState.IsButtonDown(b);
        }
        #endregion
    }
}
