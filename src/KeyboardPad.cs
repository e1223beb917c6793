/*
 * Lets the keyboard act as a VirtualPad by mapping each action to a key and reporting key state as
 * pad state. Update must run once per frame: it moves the current keyboard snapshot into the
 * previous slot, polls a new one and rebuilds the left stick from the move keys, so IsDown reads
 * this frame and WasDown the one before. GetControlMap and SetControlMap expose only the
 * rebindable actions, leaving menu and pause bindings fixed.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace PRIRATIX
{
    // A dummy control pad object which will pretend we have a controller plugged in,
    // even if we don't, by mapping keyboard keys to pad actions.

    class KeyboardPad : VirtualPad
    {
        private Vector2 m_LeftStick;
        private Vector2 m_RightStick;
        private KeyboardState m_currentState;
        private KeyboardState m_previousState;

        // The keyboard is never reported as a pad, so this always returns an empty list
        public static List<VirtualPad> CheckForPads()
        {
            List<VirtualPad> toret = new List<VirtualPad>();
            return toret;
        }

        /// <summary>
        /// Indexed by the action's integer value; entries the constructor doesn't set stay at 0,
        /// which is Keys.None.
        /// </summary>
        Keys[] m_actionMap = new Keys[(int)Actions.NUM_ACTIONS];

        public KeyboardPad()
        {
            m_actionMap[(int)Actions.MENU_ACCEPT] = Keys.Enter;
            m_actionMap[(int)Actions.MENU_BACK] = Keys.Escape;
            // Escape serves both MENU_BACK and PAUSE, so one press reports both actions.
            m_actionMap[(int)Actions.PAUSE] = Keys.Escape;

            m_actionMap[(int)Actions.MENU_UP] = Keys.Up;
            m_actionMap[(int)Actions.MENU_DOWN] = Keys.Down;
            m_actionMap[(int)Actions.MENU_LEFT] = Keys.Left;
            m_actionMap[(int)Actions.MENU_RIGHT] = Keys.Right;

            m_actionMap[(int)Actions.MOVE_LEFT] = Keys.Left;
            m_actionMap[(int)Actions.MOVE_RIGHT] = Keys.Right;
            m_actionMap[(int)Actions.MOVE_UP] = Keys.Up;
            m_actionMap[(int)Actions.MOVE_DOWN] = Keys.Down;

            // Both snapshots start equal, so the first comparison of IsDown with WasDown sees no
            // change.
            m_currentState = Keyboard.GetState();
            m_previousState = m_currentState;
        }

        public override void Clear()
        {
            // Makes WasDown agree with IsDown until the next Update, hiding any transition in the
            // current snapshot.
            m_previousState = m_currentState;
        }

        public Dictionary<Actions, object> GetControlMap()
        {
            Dictionary<Actions, object> ControlMap = new Dictionary<Actions, object>();

            for (int i = 0; i < (int)Actions.NUM_ACTIONS; i++)
            {
                // Values are boxed Keys. Dictionary.Remove below returns false rather than
                // throwing if an action is absent.
                ControlMap.Add((Actions)i, m_actionMap[i]);
            }

            // Remove the UI only commands
            ControlMap.Remove(Actions.MENU_LEFT);
            ControlMap.Remove(Actions.MENU_RIGHT);
            ControlMap.Remove(Actions.MENU_UP);
            ControlMap.Remove(Actions.MENU_DOWN);
            ControlMap.Remove(Actions.MENU_BACK);
            ControlMap.Remove(Actions.MENU_ACCEPT);
            ControlMap.Remove(Actions.MENU_BUTTON_3);
            ControlMap.Remove(Actions.MENU_ACCEPT_NOT_MOUSE);
            ControlMap.Remove(Actions.PAUSE);

            return ControlMap;
        }

        // Update the keyboard behavior with the new control map
        public void SetControlMap(Dictionary<Actions, object> map)
        {
            if (map == null)
                return;

            // These removals act on the caller's dictionary, which no longer holds these entries
            // after the call.
            map.Remove(Actions.MENU_LEFT);
            map.Remove(Actions.MENU_RIGHT);
            map.Remove(Actions.MENU_UP);
            map.Remove(Actions.MENU_DOWN);
            map.Remove(Actions.MENU_BACK);
            map.Remove(Actions.MENU_ACCEPT);
            map.Remove(Actions.MENU_BUTTON_3);
            map.Remove(Actions.MENU_ACCEPT_NOT_MOUSE);
            map.Remove(Actions.PAUSE);

            foreach (Actions a in map.Keys)
            {
                // Each value must be a boxed Keys or the cast throws; actions absent from the map
                // keep their current key.
                m_actionMap[(int)a] = (Keys)map[a];
            }
        }
 
        public override Vector2 LeftStick
        {
            get { return m_LeftStick; }
        }

        public override Vector2 RightStick
        { 
            get { return m_RightStick; }
        }

        public override void Update()
        {
            m_previousState = m_currentState;
            m_currentState = Keyboard.GetState();
            // Sticks are rebuilt from scratch each frame; no keys drive the right stick, so it
            // stays at zero.
            m_LeftStick.X = m_LeftStick.Y = m_RightStick.X = m_RightStick.Y = 0;

            if (m_currentState.IsKeyDown(m_actionMap[(int)Actions.MOVE_LEFT]))
            { 
                m_LeftStick.X = -1;
            }

            // When left and right are both held, this later check wins and X is 1. Likewise down
            // beats up, giving Y 1, with up mapped to -1.
            if (m_currentState.IsKeyDown(m_actionMap[(int)Actions.MOVE_RIGHT]))
            {
                m_LeftStick.X = 1;
            }

            if (m_currentState.IsKeyDown(m_actionMap[(int)Actions.MOVE_UP]))
            { 
                m_LeftStick.Y = -1;
            }
           
            if (m_currentState.IsKeyDown(m_actionMap[(int)Actions.MOVE_DOWN]))
            { 
                m_LeftStick.Y = 1;
            }
        }

        public override bool IsDown(Actions action)
        {
            Keys k = m_actionMap[(int)action];
            return m_currentState.IsKeyDown(k);
        }

        public override bool WasDown(Actions action)
        {
            Keys k = m_actionMap[(int)action];
            return m_previousState.IsKeyDown(k);
        }
    }
}
