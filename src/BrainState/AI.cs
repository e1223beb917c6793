/*
 * Chooses the play mode for a computer-controlled player and turns the actions it wants into
 * input. Each Update polls the pad, then hands control to Goalie, Offense or Defense2 through
 * Brain.SetState. The press methods send an action straight to the pad, or through the event
 * scheduler after a delay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using PRIRATIX;
using PRIRATIX.Debug;

namespace PRIRATIX.BrainState
{
    class AI : State
    {
        //button press function
        CallBackFunction buttonFunc = null;
        internal bool m_Retreating = false;
        float m_RetreatTimeStamp = 0.0f;

        CPUPad MyPad { get { return (CPUPad)m_Pad; } }

        public AI()
        {
            // Built once so that every delayed press reuses one delegate; EventScheduler hands the
            // action back boxed as object.
            buttonFunc = new CallBackFunction(PressFunc);
        }

        public override void Update()
        {
            m_Pad.Update();

            if (Client.IsGoalie)
            {
                Brain.SetState(typeof(Goalie));
            }
            else if (Ball.HasOwner && Ball.Owner.MyTeam == MyTeam)
            {
                Brain.SetState(typeof(Offense));
            }
            else
            {
                Brain.SetState(typeof(Defense2));
            }
        }

        internal void PressFunc(object obj)
        {
            // Unboxes the scheduled argument, so anything scheduled with buttonFunc must be an
            // Actions value.
            Press((Actions)obj);
        }

        internal void Press(Actions action)
        {
            // Dodges bypass the pad and go to CNS with the forward or backward axis of
            // Client.Matrix as the direction.
            if (action == Actions.DODGE_FORWARD)
            {
                CNS.OnDodgePressed(Client.Matrix.Forward);
            }
            else if (action == Actions.DODGE_BACK)
            {
                CNS.OnDodgePressed(Client.Matrix.Backward);
            }
            else MyPad.Press(action);
        }

        internal void Press(Actions button, float time)
        {
            EventScheduler.ScheduleFunction(buttonFunc, button, time);
        }

        internal bool ButtonsAlreadyPressed()
        {
            return MyPad.ButtonsWaiting;
        }

        internal void ResolveButtonPresses()
        {
            if (m_Pad.IsQueued(Buttons.A))
            {
                CNS.OnPassPressed();
            }
        }
    }
}
