using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    internal class PadManager
    {
        #region Variables

        private static List<VirtualPad> m_Pads;
        private static AllPads m_AllPads;

        private static SpriteBatch spriteBatch;

        private static Vector3[] color = new Vector3[4]
        {
            new Vector3(1, 0, 0),
            new Vector3(0, 1, 0),
            new Vector3(1, 1, 0),
            new Vector3(0, 0, 1)
        };

        private static Matrix[] transforms = new Matrix[2];
        #endregion
        #region Properties

        /// <summary>
        /// Gets all pads.
        /// </summary>
        /// <value>All pads.</value>
        public static AllPads AllPads
        {
            get { return m_AllPads; }
        }

        /// <summary>
        /// Pads the count.
        /// </summary>
        /// <value>The pad count.</value>
        public static int PadCount
        {
            get { return m_Pads.Count; }
        }

        #endregion

        public static bool ShowSpikeTarget = true;

        public static Vector3 SpikeTargetPosition = Vector3.Zero;

        #region Class Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Init()
        {
            CheckForNewPads();
        }

        /// <summary>
        /// Gets the keyboard pad <c>PadManager</c> is using
        /// </summary>
        /// <returns>the keyboard pad, if available</returns>
        public static KeyboardPad GetKeyboardPad()
        {
            foreach (VirtualPad pad in m_Pads)
            {
                if (pad is KeyboardPad)
                {
                    return (KeyboardPad)pad;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks for new pads.
        /// </summary>
        public static void CheckForNewPads()
        {
            m_Pads = XBoxPad.CheckForPads();
            m_Pads.AddRange(KeyboardPad.CheckForPads());

            for (int i = 0; i < m_Pads.Count; i++)
            {
                m_Pads[i].Index = i;
            }

            if (m_AllPads == null)
            {
                m_AllPads = new AllPads(m_Pads);
            }
            else
            {
                m_AllPads.SetPads(m_Pads);
            }
        }

        /// <summary>
        /// Draws the labels.
        /// </summary>
        public static void DrawLabels()
        {
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        public static void Draw()
        {
        }

        /// <summary>
        /// Gets the pad at a particular index
        /// </summary>
        /// <param name="index">the index, of <c>VirtualPad</c> object to return</param>
        /// <returns>the <c>VirtualPad</c> object to return</returns>
        public static VirtualPad GetPad(int index)
        {
            if (m_Pads.Count <= index)
            {
                return null;
            }
            return m_Pads[index];
        }

        /// <summary>
        /// Gets the pad.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static VirtualPad GetPad(Microsoft.Xna.Framework.PlayerIndex index)
        {
            foreach (VirtualPad pad in m_Pads)
            {
                if (pad is XBoxPad)
                {
                    if ((pad as XBoxPad).PlayerIndex == index)
                    {
                        return pad;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public static void Update()
        {
            for (int i = 0; i < m_Pads.Count; i++)
            {
                m_Pads[i].Update();
            }
        }

        #endregion
    }
}
