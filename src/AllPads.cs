/*
 * Merges several pads into one that reports input from whichever pad has it. IsButtonDown,
 * JustPressedButton and JustPressed ask the pads in list order, stop at the first one that answers
 * true, and remember that pad. LeftStick and RightStick then read from the remembered pad, so they
 * throw until one of those three queries has returned true at least once. Update, IsDown, WasDown
 * and CheckForPads throw, so the wrapped pads are not updated through this wrapper.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
namespace PRIRATIX
{
    //A virtual pad wrapper for every other pad configuration
    class AllPads : VirtualPad
    {
        #region Constructors
        public AllPads(List<VirtualPad> pads)
        {
            SetPads(pads);
        }
        #endregion
        /// <summary>
        /// Holds the caller's list by reference, so later changes to that list show up in the next
        /// query. An empty list makes every query return false.
        /// </summary>
        private List<VirtualPad> m_Pads;
        /// <summary>
        /// Null until a query first returns true. A later query that returns false leaves the pad
        /// unchanged.
        /// </summary>
        private VirtualPad m_LastPressedPad;

        #region Methods
        //Replaces the actual pads to track with a new set
        public void SetPads(List<VirtualPad> pads)
        {
            m_Pads = pads;
        }
        public VirtualPad LastPressedPad()
        {
            return m_LastPressedPad;

        }
        /***********************************************************************/
        public override bool IsButtonDown(Buttons btn)
        {
            // List order sets priority. If pads one and three both hold A, pad one is remembered.
            foreach (VirtualPad p in m_Pads)
            {
                if (p.IsButtonDown(btn))
                {
                    m_LastPressedPad = p;
                    return true;
                }
            }

            // The remembered pad is left as it was, so the sticks still follow the last pad that
            // answered true.
            return false;
        }
        /***********************************************************************/
        public override bool JustPressedButton(Buttons btn)
        {
            foreach (VirtualPad p in m_Pads)
            {
                if (p.JustPressedButton(btn))
                {
                    m_LastPressedPad = p;
                    return true;
                }

            }
            return false;
        }
        /***********************************************************************/
        public override bool JustPressed(Actions action)
        {
            // The action is resolved by each pad's own mapping, so the same action can come from
            // different buttons on different pads.
            foreach (VirtualPad p in m_Pads)
            {
                if (p.JustPressed(action))
                {
                    m_LastPressedPad = p;
                    return true;
                }
            }
            return false;
        }
        /***********************************************************************/
        public static List<VirtualPad> CheckForPads()
        {
            throw new System.Exception("AllPads.CheckForPads() shouldn't be called");
        }
        /***********************************************************************/
        public override Vector2 LeftStick
        {
            get
            {
                if (m_LastPressedPad != null)
                    return m_LastPressedPad.LeftStick;
                // This is reached only while no query has yet returned true.
                throw new System.Exception("AllPads.LeftStick() shouldn't be called");
            }
        }
        /***********************************************************************/
        public override Vector2 RightStick
        {
            get
            {
                if (m_LastPressedPad != null)
                    return m_LastPressedPad.RightStick;
                throw new System.Exception("AllPads.RightStick() shouldn't be called");
            }
        }

        /***********************************************************************/
        /// <summary>
        /// This method shouldn't be called
        /// </summary>
        public override void Update()
        {
            throw new System.Exception("AllPads.Update() shouldn't be called");
        }
        /***********************************************************************/
        /// <summary>
        /// This method shouldn't be called
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public override bool IsDown(Actions action)
        {
            throw new System.Exception("AllPads.IsDown() shouldn't be called");
        }
        /***********************************************************************/
        /// <summary>
        /// This method shouldn't be called
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public override bool WasDown(Actions action)
        {
            throw new System.Exception("AllPads.WasDown() shouldn't be called");
        }
        #endregion
    }
}
