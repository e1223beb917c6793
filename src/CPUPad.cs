/*
 * Simulates a controller for computer-controlled players. AI code calls Press or PressButton to
 * append timestamped presses to a queue. Consumers poll IsQueued for the oldest entry, then call
 * RemoveButtonFromQueue once it is handled. Update drops presses older than REMOVE_TIME from the
 * front each frame. Sticks always read zero and IsDown/WasDown always return false, so the queued
 * presses are the only input this pad gives.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using System.Collections.Generic;

namespace PRIRATIX
{
	/// <summary>
	/// Used to Create Fake Button Presses on the AI, Esentially a simulated Joystick
	/// </summary>
	class CPUPad : VirtualPad
	{
		#region Properties
		public override Vector2 LeftStick
		{
			get { return Vector2.Zero; }
		}

		public override Vector2 RightStick
		{
			get { return Vector2.Zero; }
		}

		// The CPU only queues presses (IsQueued); it holds no button down.
		public override bool IsDown(Actions action)
		{
			return false;
		}

		public override bool WasDown(Actions action)
		{
			return false;
		}

		#endregion

		#region Inputs

		/// <summary>
		/// Kept in timestamp order because every press is appended with the current game time;
		/// Update and IsQueued rely on the oldest press sitting at index 0.
		/// </summary>
		List<ButtonPress> m_ButtonQueue = new List<ButtonPress>(100);

		public void PressButton(Buttons b)
		{
			ButtonPress bp = new ButtonPress(b, MainGame.GameTimeStamp);
			m_ButtonQueue.Add(bp);
		}

		public void Press(Actions a)
		{
			// Any action not listed below falls back to Buttons.A, the same button as LIGHT.
			Buttons b = Buttons.A;
			switch(a)
			{
				case Actions.HEAVY:
					b = Buttons.B;
					break;
				case Actions.LIGHT:
					b = Buttons.A;
					break;
				case Actions.JUMP:
					b = Buttons.Y;
					break;
				case Actions.DODGE:
					b = Buttons.X;
					break;
			}
			ButtonPress bp = new ButtonPress(b, MainGame.GameTimeStamp);
			m_ButtonQueue.Add(bp);
		}

		#endregion
		

		struct ButtonPress
		{
			public float TimeStamp;
			public Buttons Button;

			public ButtonPress(Buttons btn, float timestamp)
			{
				Button = btn;
				TimeStamp = timestamp;
			}
		}

		const float REMOVE_TIME = 500;

		public override void Update()
		{
			// Stops at the first press younger than REMOVE_TIME, since every later entry is newer
			// still. E.g. at time 1200, a press from 600 (age 600) is removed and one from 800
			// (age 400) ends the loop.
			int i = 0;
			while(i < m_ButtonQueue.Count)
			{
				if (MainGame.GameTimeStamp - m_ButtonQueue[i].TimeStamp >= REMOVE_TIME)
				{
					m_ButtonQueue.RemoveAt(i);
					continue;
				}
				else
				{
					break;
				}
			}
		}

		private static Buttons[] m_ButtonsToCue = new Buttons[]{ Buttons.A, Buttons.B, Buttons.X, Buttons.Y};
		public bool ButtonsWaiting
		{
			get
			{
				return m_ButtonQueue.Count > 0;
			}
		}

		/// <summary>
		/// Only the front of the queue is compared, so a press behind another stays invisible until
		/// the earlier one is removed or expires.
		/// </summary>
		public override bool IsQueued(Buttons btn)
		{
			if (m_ButtonQueue.Count <= 0)
			{
				return false;
			}
			return m_ButtonQueue[0].Button == btn;
		}

		public override void RemoveButtonFromQueue()
		{
			if (m_ButtonQueue.Count > 0)
			{
				m_ButtonQueue.RemoveAt(0);
			}
		}
	}
}
