/*
 * Turns one virtual gamepad's input into commands for the actor this state currently drives. Each
 * Update turns the left stick into movement relative to the camera, picks a pass target while the
 * actor holds the ball, and sends queued buttons to the CNS as pass, spin, poke-check, shot,
 * dive-shot, body-check or fight requests. SwitchPlayer moves control by handing this same state
 * object to the target's brain and setting the old actor back to AI. It also sets skipFrame, so
 * the next Update only marks the new actor human and returns. PreUpdate moves control to any
 * teammate who gains the ball.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX.BrainState
{
    public class PadControlled : State
    {
        public bool IsPassingMode;
        /// <summary>
        /// Reads through to the pad the constructor stored, so it changes only if that pad's Index
        /// does.
        /// </summary>
        public int Index
        {
            get
            {
                return this.m_Pad.Index;
            }
        }

        /// <summary>
        /// Starts true, so the first Update after construction returns early; SwitchPlayer sets it
        /// again so the first Update after a hand-off is also skipped.
        /// </summary>
        bool skipFrame = true;

        public PadControlled(VirtualPad pad)
        {
            this.m_Pad = pad;
            
        }

        /// <summary>
        /// Only reports a disconnect while the main screen is a HUD; a null pad is ignored.
        /// </summary>
        void CheckConnected()
        {
            if (this.m_Pad != null && !this.m_Pad.IsConnected)
            {
                if (MainGame.MainGameScreen is HUD)
                {
                    (HUD.Get() as HUD).OnDisconnectedPad(this.m_Pad);
                }
            }
        }

        public void UpdateDebugButtons()
        {
        }

        /// <summary>
        /// Runs before Update. If a teammate owns the ball, control moves to that teammate;
        /// SwitchPlayer returns at once if the owner is already human-controlled.
        /// </summary>
        public override void PreUpdate()
        {
            if (Ball.Owner != null)
            {
                if (Ball.Owner.MyTeam == MyTeam)
                {
                    SwitchPlayer(Ball.Owner);
                }
            }
        }

        public override void Update()
        {
            // Set before the skipFrame check, so the actor stays marked human even on a skipped
            // frame.
            Client.IsHuman = true;
            if (skipFrame == true)
            {
                skipFrame = false;
                return;
            }

            this.UpdateDebugButtons();

            Client.IsHuman = true;
            CheckConnected();

            this.CNS.FaceBall = false;
            // The camera's right vector is flattened onto the ground plane. If it were vertical,
            // for example (0,1,0), flattening gives a zero vector and Normalize yields NaN, which
            // the check below replaces with zero.
            Vector3 RightX = GamePlay.MainCamera.Right;
            RightX.Y = 0;
            RightX.Normalize();

            if (Single.IsNaN(RightX.X))
            {
                RightX = Vector3.Zero;
            }

            Vector3 LStickHoriz =  RightX * this.m_Pad.LeftStick.X;
            
            Vector3 Up = GamePlay.MainCamera.Up;
            Up.Y = 0;
            // SafeNormalize guards the flattened Up vector in the same way, so neither stick axis
            // can produce NaN movement.
            Up = PRIRATIXMath.SafeNormalize(Up);

            Vector3 LStickVert = Up * -this.m_Pad.LeftStick.Y;

            Vector3 LStick = LStickVert + LStickHoriz;

            // Only stick input with a squared length above 0.5 (a length of about 0.71) is clamped
            // to unit length. Smaller input keeps its size: (0.3, 0.4) has a squared length of
            // 0.25 and stays as it is, while (0.6, 0.6) has 0.72 and is scaled to length 1.
            if (LStick.LengthSquared() > 0.5f) 
            {
                LStick.Normalize();
            }
            

            if (this.Client.HasBall)
            {
                this.CNS.PassTarget = this.PickPassTarget(LStick);
                // With auto line change and fatigue both on, the line advances once the carrier's
                // energy drops below half and no change is already pending.
                if (Options.AutoLineChange && Options.Fatigue && this.Client.Energy < 0.5F && this.Client.NeedLineChange == false)
                {
                    MyTeam.SwitchLines(1);
                }
            }

            this.CNS.DesiredMovement = LStick;
            if (this.Client.IsGoalie)
            {
                this.CNS.DesiredMovement = Vector3.Zero;
            }

            if (this.Client.HasBall == false)
            {
                // A goalie passes this test on every frame, so control moves off a goalie without
                // the ball as soon as a suitable skater exists.
                if (this.m_Pad.IsQueued(Buttons.RightTrigger) || this.m_Pad.IsQueued(Buttons.A) || this.Client.IsGoalie)
                {
                    this.Client.RemoveButtonFromQueue();
                    Actor target = null;
                    float curSmallest = -1;
                // Picks the non-goalie, AI-controlled teammate closest to the ball in 2D. The
                // target == null test accepts the first candidate, so the initial -1 is never
                // compared.
                foreach (Actor teammate in this.Client.Brain.Teammates)
                {
                        if (false == teammate.IsGoalie && !teammate.IsHumanControlled())
                        {
                            float sl = PRIRATIXMath.LengthSq2D(teammate.Position - Ball.Position);
                            if (target == null || sl < curSmallest)
                            {
                                curSmallest = sl;
                                target = teammate;
                            }
                    }
                }

                    if (target != null)
                        this.SwitchPlayer(target);
                }
            }

            if (this.m_Pad.JustPressedButton(Buttons.RightShoulder))
            {
                this.Client.MyTeam.SwitchLines(1);
            }
            if (this.m_Pad.JustPressedButton(Buttons.LeftShoulder))
            {
                this.Client.MyTeam.SwitchLines(-1);
            }

            // Buttons are acted on only when the CNS reports the actor free to move. B takes
            // priority over X, so only one of spin or poke check fires on a frame.
            if (this.CNS.IsFreeToMove())
            {
                if (this.m_Pad.IsQueued(Buttons.RightTrigger) || this.m_Pad.IsQueued(Buttons.A))
                {
                    this.CNS.OnPassPressed();
                }

                if (this.m_Pad.IsQueued(Buttons.B))           this.CNS.OnSpinPressed();
                else if (this.m_Pad.IsQueued(Buttons.X)) this.CNS.OnPokeCheckPressed();

                // A queued right-stick flick, or a deflection longer than 0.35, means a shot with
                // the ball or a body check without it. Holding the left trigger turns the shot
                // into a dive shot.
                if (this.m_Pad.IsQueued(Buttons.RightThumbstickUp) ||
                    this.m_Pad.IsQueued(Buttons.RightThumbstickDown) ||
                    this.m_Pad.IsQueued(Buttons.RightThumbstickRight) ||
                    this.m_Pad.IsQueued(Buttons.RightThumbstickLeft) ||
                    this.m_Pad.RightStick.LengthSquared() > 0.35f * 0.35f)
                {
                    if (this.Client.HasBall)
                    {
                        Brain.PickShotTarget(this.m_Pad.RightStick, true);

                        if (m_Pad.IsButtonDown(Buttons.LeftTrigger))
                            this.CNS.OnDiveShotPressed();
                        else
                            this.CNS.OnShotPressed();
                    }
                    else
                        this.CNS.OnBodyCheckPressed();
                }

                if (this.m_Pad.IsQueued(Buttons.Y))
                {
                    this.CNS.OnPickFightPressed();
                }
            }
        }

        /// <summary>
        /// Scores each teammate by the dot product of the unit direction to them with the wanted
        /// direction, from -1 to 1. Goalies are forced to -2, so any skater beats them. With the
        /// stick at (0,0,1), a teammate straight ahead scores 1 and one to the side scores 0, so
        /// the first is returned. With no stick input, the actor's forward is used. An empty
        /// teammate list returns null.
        /// </summary>
        public Actor PickPassTarget(Vector3 direction)
        {
            // if not controlling direction, pick forward
            if (direction.LengthSquared() < 0.1f)
            {
                direction = Client.Matrix.Forward;
            }
            direction = PRIRATIXMath.SafeNormalize(direction);

            float swingAngle = 0;
            Actor swingTeammate = null;
            for (int i = 0; i < this.Client.Brain.Teammates.Count; i++)
            {
                Actor teammate = this.Client.Brain.Teammates[i];

                float toIdeal = Vector3.Dot(PRIRATIXMath.SafeNormalize(teammate.Position - Position), direction);

                if (teammate.IsGoalie)
                {
                    toIdeal = -2;
                }

                if (i == 0 || toIdeal > swingAngle)
                {
                    swingAngle = toIdeal;
                    swingTeammate = teammate;
                }
            }

            return swingTeammate;
        }

        /// <summary>
        /// Order matters: the old actor is switched to AI before this state is handed to the
        /// target, so the state object is never driving two actors at once.
        /// </summary>
        public void SwitchPlayer(Actor target)
        {
            if (target.IsHumanControlled())
                return;

            this.Client.IsHuman = false;
            this.Brain.SetState(typeof(AI));

            target.Brain.SetStateSpecific(this);
            target.IsHuman = true;
            skipFrame = true;
        }
    }
}
