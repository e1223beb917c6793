/*
 * Turns an actor's button presses, AI intent and animation-note events into movement, facing and
 * animation for one player in a ball game with goals, passing, shooting, goalie saves, body checks
 * and a one-on-one fight mode. Input handlers check IsFreeToMove, consume queued buttons and blend
 * clips on the AnimationPlayer. The clips then call OnAnimationNote at authored moments, and that
 * is where passes, shots, ball pickups, hit boxes and snaps actually happen. Update runs once per
 * frame: fight mode takes the UpdateFightMode path, otherwise UpdateMovement integrates velocity,
 * snap motion and run/idle choice before UpdateAnimation sets playback speed and advances the
 * player last. Fight state such as grapple flags, victim animation and damage is shared by each
 * fighter reading and writing the other's CNS through Opponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PRIRATIX.Debug;

namespace PRIRATIX
{
    /// <summary>
    /// Holds per-actor control state. The actor (Client) must exist before construction, because
    /// the constructor already reads Client.IsGoalie through GetIdleAnim.
    /// </summary>
    public class CNS
    {
        /// <summary>
        /// Loaded once for the type through Tweaker; the field defaults in TweakVars are what an
        /// instance carries before Tweaker fills it.
        /// </summary>
        public static TweakVars Settings = (TweakVars)Tweaker.LoadSettings("", typeof(TweakVars));

        /// <summary>
        /// Countdown of LeftHandMode setter calls that must pass before another hand switch may
        /// start; set to 65 after each switch and overridden by DelayHandSwitch.
        /// </summary>
        private int m_LeftHandCount = 0;
        public int AnimationSelection = 0;

        private float m_Speed;
        private float m_TurnRate;
        private float m_Pain;
        private bool m_FaceBall;

        /// <summary>
        /// Used as a blend time for reaction, fall and catch clips, so those blend in twice as
        /// slowly as the common 0.100f blends.
        /// </summary>
        const float ONE_TIMER_TIMING = 0.2f;
        /// <summary>
        /// Horizontal snap velocity set by SnapTo and added to the position in UpdateMovement while
        /// m_SnapVelTime is above zero.
        /// </summary>
        Vector3 m_SnapVel = Vector3.Zero;

        public bool DoHeadTracking = true;

        /// <summary>
        /// Reaction clip this actor's current attack should cause, set by the ReactionAnim note and
        /// read from the attacker's CNS inside the victim's OnHitByCombat.
        /// </summary>
        private Animations.Names VictimAnimation;

        List<int> removeFuncs = new List<int>(10);
        
        private Actor m_Client;
        private Vector3 m_DesiredMovement;
        private float m_Heading;
        private Vector3 m_DesiredFacingDirection;

        private AnimationPlayer m_AnimationPlayer;
        /// <summary>
        /// Timestamp until which IsPickingFight reports true; set 1000 timestamp units ahead by
        /// OnPickFightPressed.
        /// </summary>
        private float m_PickFightTimer = 0;

        /// <summary>
        /// Alternates 0 and 1 so consecutive punches switch between FIGHT_PUNCH and FIGHT_PUNCH_2.
        /// </summary>
        private int punchNum = 0;
        public bool GrappleMode = false;
        public bool IsGrappleVictim = false;
        /// <summary>
        /// Timestamp before which OnGrapplePressed ignores presses, giving grapple starts and
        /// breaks a 1000-unit cooldown.
        /// </summary>
        private float grapplePressAllowed = 0;

        public Vector3 ShotTarget;
        /// <summary>
        /// Delegates are created once in the constructor so the same instances are handed to
        /// EventScheduler on every retry or save.
        /// </summary>
        private SimpleCallBackFunction tryShotFunc;
        private bool TryingToShoot = false;

        private Vector3 m_SaveSpot;
        private bool Saving = false;
        private SimpleCallBackFunction m_SaveFunc;
        public Actor PassTarget;

        public float SpeedBoost = 0;

        /// <summary>
        /// Reading gives the player's current hand. Writing never sets the flag directly: it only
        /// starts a SWITCH_HANDS upper-body override, and the SwitchHands note of that clip flips
        /// the hand later.
        /// </summary>
        public bool LeftHandMode
        {
            get { return m_AnimationPlayer.LeftHandMode; }
            set
            {
                // Each set call ticks the countdown down by one, so a caller writing this every
                // frame gets a switch at most once per 65 writes.
                if(m_LeftHandCount > 0)
                    m_LeftHandCount--;
                // A switch starts only when the requested hand differs, the countdown has run out
                // and no upper-body override is already playing, so a switch cannot cut off a pass
                // or catch override.
                if (LeftHandMode != value && m_LeftHandCount <= 0 && !m_AnimationPlayer.HasUpperBodyOverride)
                {
                    m_AnimationPlayer.BlendUpperBodyOverride(Animations.Names.SWITCH_HANDS, 0.100f);
                    m_LeftHandCount = 65;
                }
            }
        }

        /// <summary>
        /// Sets the countdown directly; OnSpinPressed uses 85 so the hands stay put through a spin.
        /// </summary>
        public void DelayHandSwitch(int count)
        {
            m_LeftHandCount = count;
        }

        public bool LastHitByProjectile = false;
        public bool FaceBall
        {
            get { return m_FaceBall; }
            set { m_FaceBall = value; }
        }

        private List<ScheduledFunction> m_AnimationNotes = new List<ScheduledFunction>(20);

        /// <summary>
        /// Registers OnAnimationNote as the note callback before any clip starts, then begins
        /// looping the idle clip that suits a goalie or skater.
        /// </summary>
        public CNS(Actor client)
        {
            m_Client = client;
            m_AnimationPlayer = new AnimationPlayer(OnAnimationNote, ActorManager.SkinningData);

            tryShotFunc = TryShotAgain;
            m_SaveFunc = GoalieSave2;

            m_AnimationPlayer.StartLoopingClip(GetIdleAnim());
            
        }

        /// <summary>
        /// Scheduled with zero delay from a ForceHit note; passing null makes the opponent take the
        /// default 5 damage, and OnHitByCombat blends no reaction for a null collision unless the
        /// hit knocks the opponent down.
        /// </summary>
        private void ForceHit()
        {
            Opponent.CNS.OnHitByCombat(null);
        }

        /// <summary>
        /// Dispatches timed events authored into clips. Each note type either changes the calling
        /// AnimationInstance's flags, which IsFreeToMove, CanSwitchHands and the fight code read
        /// back, or acts on the ball, the physics primitives or the movement snap.
        /// </summary>
        private void OnAnimationNote(object notePassed)
        {
            AnimNote note = (AnimNote)notePassed;
            // Notes from a clip that is neither the upper-body override nor the currently playing
            // clip are dropped, so a clip still fading out during a blend cannot pass, shoot or
            // grab the ball a second time.
            if (AnimationInstance.CallingInstance != m_AnimationPlayer.UpperBodyOverrideAnimation &&
                m_AnimationPlayer.CurrentClipName != AnimationInstance.CallingInstance.currentClipName)
                return;

            switch (note.Type)
            {
                case AnimNote.NoteType.PokeCheck:
                    {
                        if (Ball.HasOwner)
                        {
                            Vector3 off = Client.Physics.PrimitiveList[0].Position - Ball.Position;
                            // Squared distance below 0.5, about 0.71 units, between the first
                            // physics primitive and the ball is needed before the poke knocks the
                            // ball loose.
                            if (off.LengthSquared() < 0.25f * 2.0f)
                            {
                                Ball.KnockLoose();
                            }
                        }
                    } break;
                case AnimNote.NoteType.PlayAnim:
                    {
                        // ExtraInfo holds the clip to chain into, cast straight to
                        // Animations.Names.
                        m_AnimationPlayer.BlendClip((Animations.Names)note.ExtraInfo, 0.100f);
                    } break;
                case AnimNote.NoteType.BallReceive:
                    {
                        AnimationInstance.CallingInstance.BallReceive = (bool)note.ExtraInfo;
                        if (AnimationInstance.CallingInstance.BallReceive)
                        {
                            // The ball is only claimed when it has no owner and a pickup clip is
                            // playing, so a receive note from another clip merely records the
                            // flag.
                            if (!Ball.HasOwner &&
                                (PlayingAnim == Animations.Names.PICK_UP_BALL || PlayingAnim == Animations.Names.PICK_UP_BALL_MIRROR))
                            {
                                Vector3 diff = Ball.Position - Client.StickPosition;
                                // The stick must be within 1.05 units of the ball; comparing
                                // squared lengths avoids a square root.
                                if (diff.LengthSquared() < 1.05f * 1.05f)
                                {
                                    Ball.Owner = Client;
                                }
                            }
                        }
                    } break;
                case AnimNote.NoteType.IsFallingAnim:
                    AnimationInstance.CallingInstance.IsFallingAnim = (bool)note.ExtraInfo;
                    break;

                case AnimNote.NoteType.ForceHit:
                    EventScheduler.ScheduleFunction(ForceHit, 0f);
                    break;

                // When the actor has no HP left the player freezes on the current pose and the
                // global time scale is restored to normal speed.
                case AnimNote.NoteType.DeathCheck:
                    if(m_Client.CurrentHP <= 0)
                    {
                        m_AnimationPlayer.Freeze();
                        MainGame.TimeScale = 1.0f;
                    }
                    break;

                case AnimNote.NoteType.DoPass:
                    DoPass();
                    break;
                case AnimNote.NoteType.DoShot:
                    DoShot();
                    break;
                case AnimNote.NoteType.KillUpperBodyAnim:
                    m_AnimationPlayer.KillUpperBodyAnim();
                    break;
                // A dive shot lunges 2 units along the desired facing over 0.55 at up to 15 units
                // per second. Otherwise the actor lunges at a ball carrier within 2 units (squared
                // 4), aiming where the carrier will be 0.350 ahead at current velocity, else 1
                // unit straight forward.
                case AnimNote.NoteType.SnapToOpponent:
                    {
                        if (PlayingAnim == Animations.Names.SHOT_DIVE || PlayingAnim == Animations.Names.SHOT_DIVE_MIRROR)
                        {
                            SnapTo(MyPosition + DesiredFacingDirection * 2.0f, 0.550f, 15.0f);
                        }
                        else
                        {
                            if (Ball.Owner != null)
                            {
                                if ((Ball.Owner.Position - MyPosition).LengthSquared() < 4.0f)
                                {
                                    SnapTo(Ball.Owner.Position + Ball.Owner.Velocity * 0.350f, 0.350f, 2.0f);
                                    DesiredFacingDirection = (Ball.Owner.Position + Ball.Owner.Velocity * 0.350f) - MyPosition;
                                }
                                else
                                {
                                    SnapTo(MyPosition + Client.Matrix.Forward * 1.0f, 0.35f, 2.0f);
                                }
                            }
                            else
                            {
                                SnapTo(MyPosition + Client.Matrix.Forward * 1.0f, 0.35f, 2.0f);
                            }
                        }
                    } break;

                // AddJumpVel only adds while upward velocity is below 0.5, so repeated notes
                // cannot stack; the NoLimit variant always adds.
                case AnimNote.NoteType.AddJumpVelocity:
                    AddJumpVel((float)note.ExtraInfo);
                    break;
                case AnimNote.NoteType.AddJumpVelocityNoLimit:
                    AddJumpVelNoLimit((float)note.ExtraInfo);
                    break;

                // The hand flag flips here, and an idle-with-ball loop is swapped for its mirror
                // (or back) so the held stick matches the new hand at once.
                case AnimNote.NoteType.SwitchHands:
                    {
                        m_AnimationPlayer.LeftHandMode = !m_AnimationPlayer.LeftHandMode;
                        if (PlayingAnim == Animations.Names.IDLE_WITH_BALL && LeftHandMode)
                        {
                            m_AnimationPlayer.StartLoopingClip(Animations.Names.IDLE_WITH_BALL_MIRROR);
                        }
                        else if(PlayingAnim == Animations.Names.IDLE_WITH_BALL_MIRROR && !LeftHandMode)
                        {
                            m_AnimationPlayer.StartLoopingClip(Animations.Names.IDLE_WITH_BALL);
                        }

                    } break;
                case AnimNote.NoteType.FreeToMove:
                    AnimationInstance.CallingInstance.FreeToMove = (bool)note.ExtraInfo;
                    break;
                case AnimNote.NoteType.CombatMove:
                    AnimationInstance.CallingInstance.CombatMovement = (Vector3)note.ExtraInfo; break;
                case AnimNote.NoteType.Gravity:
                    m_Client.Physics.HasGravity = (bool)note.ExtraInfo; break;
                case AnimNote.NoteType.AutoFace:
                    AutoFace = (bool)note.ExtraInfo;
                    break;

                case AnimNote.NoteType.AttackStart:
                    m_Client.Physics.ActivatePrimitiveGroup((int)note.ExtraInfo); break;
                case AnimNote.NoteType.AttackEnd:
                    m_Client.Physics.DeActivatePrimitiveGroup((int)note.ExtraInfo); break;
                case AnimNote.NoteType.ReactionAnim:
                    VictimAnimation = (Animations.Names)note.ExtraInfo;
                    break;
                // A queued A press lets the combo run on and is consumed; without one the attack
                // ends by blending to idle, blocking the blending animation update and restoring
                // the default physics primitives so the attack hit boxes switch off.
                case AnimNote.NoteType.ComboCheck:
                    {
                        if (m_Client.Pad.IsQueued(Buttons.A))
                        {
                            m_Client.Pad.RemoveButtonFromQueue();
                        }
                        else
                        {
                            // A note may carry its own blend time; null keeps 0.215.
                            float blendTime = 0.215f;
                            if (note.ExtraInfo != null)
                            {
                                blendTime = (float)note.ExtraInfo;
                            }
                            m_AnimationPlayer.BlendClip(Animations.Names.IDLE_WITH_BALL, blendTime, true);
                            m_AnimationPlayer.BlockBlendingAnimUpdate = true;
                            m_Client.Physics.ActivateDefaultPrimitives();
                        }

                    } break;
                case AnimNote.NoteType.Damage:
                    AnimationInstance.CallingInstance.Damage = (int)note.ExtraInfo;
                    break;

                case AnimNote.NoteType.AutoStick:
                    AnimationInstance.CallingInstance.AutoStick = (bool)note.ExtraInfo;
                    break;

                case AnimNote.NoteType.IsRunningAnim:
                    AnimationInstance.CallingInstance.IsRunningAnim = (bool)note.ExtraInfo;
                    break;

                case AnimNote.NoteType.StickSlideOffset:
                    break;
                default:
                    ErrorHandler.Error("unread note!!");
                    break;
            }
        }


        public void OnDodgePressed(Vector3 direction)
        {
        }

        /// <summary>
        /// Name of the clip the full-body player is running; upper-body overrides are not reflected
        /// here.
        /// </summary>
        public Animations.Names PlayingAnim
        {
            get 
            {
                return m_AnimationPlayer.CurrentClipName;
            }
        }

        public bool IsReacting()
        {
            return m_AnimationPlayer.CurrentAnimationInstance.currentClipValue.IsReactionAnim;
        }

        /// <summary>
        /// Any height above the scene's ground plane counts as airborne, which makes IsFreeToMove
        /// false.
        /// </summary>
        public bool IsInAir()
        {
            if (m_Client.Position.Y > GamePlay.CurrentScene.GroundPlaneHeight)
                return true;
            return false;
        }

        private void AddJumpVelNoLimit(float vel)
        {
            m_Client.Velocity.Y += vel;
        }

        private void AddJumpVel(float vel)
        {
            if(m_Client.Velocity.Y < 0.5f)
                m_Client.Velocity.Y += vel;
        }

        /// <summary>
        /// True during the window opened by OnPickFightPressed; OnHitByPlayer reads it on the
        /// checker to decide whether a body check starts a fight.
        /// </summary>
        public bool IsPickingFight()
        {
            return MainGame.GameTimeStamp < m_PickFightTimer;
        }

        /// <summary>
        /// Only available with fighting enabled, without the ball and when free to move.
        /// </summary>
        public void OnPickFightPressed()
        {
            if (!Options.Fighting) return;
            if (Client.HasBall) return;
            if (!IsFreeToMove()) return;

            
            m_Client.RemoveButtonFromQueue();
            // Freezing first makes a repeat press restart BODY_CHECK instead of blending into the
            // clip that is already playing.
            if (PlayingAnim == Animations.Names.BODY_CHECK)
                m_AnimationPlayer.Freeze();
            m_AnimationPlayer.BlendClip(Animations.Names.BODY_CHECK, 0.100f);
            // UpdateAnimation leaves BODY_CHECK out of its reset to 1.0, so this double speed
            // lasts for the whole clip.
            m_AnimationPlayer.SetTimeScalar(2.0f);
            m_PickFightTimer = MainGame.GameTimeStamp + 1000.0f;
        }

        /// <summary>
        /// Refused while an overhand pass plays so the check cannot cancel the pass before its
        /// DoPass note fires.
        /// </summary>
        public void OnBodyCheckPressed()
        {
            if (Client.HasBall) return;
            if (!IsFreeToMove()) return;
            if(PlayingAnim == Animations.Names.PASS_OVERHAND ||
                PlayingAnim == Animations.Names.PASS_OVERHAND_MIRROR) return;

            // Three queued buttons are dropped so presses buffered during the check do not fire
            // afterwards.
            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();
            if (PlayingAnim == Animations.Names.BODY_CHECK)
                m_AnimationPlayer.Freeze();
            m_AnimationPlayer.BlendClip(Animations.Names.BODY_CHECK, 0.100f);
            m_AnimationPlayer.SetTimeScalar(2.0f);

            Client.Energy -= 0.020f;
        }

        /// <summary>
        /// Unlike the other moves, the spin does not check IsFreeToMove or ball ownership.
        /// UpdateMovement lets a spinning actor keep moving at a fixed speed cap, and the spin
        /// triples the ball handler's resistance in OnHitByPlayer.
        /// </summary>
        public void OnSpinPressed()
        {
            m_AnimationPlayer.BlendClip(Animations.Names.SPIN, 0.100f);
            m_AnimationPlayer.SetTimeScalar(2.0f);
            
            m_Client.RemoveButtonFromQueue();
            DelayHandSwitch(85);

            Client.Energy -= 0.060f;
        }

        /// <summary>
        /// The queue is emptied before the ball check, so a press while holding the ball is still
        /// consumed without playing anything.
        /// </summary>
        public void OnPokeCheckPressed()
        {
            if (!IsFreeToMove()) return;
            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();
            if (Client.HasBall) return;
            m_AnimationPlayer.BlendClip(Animations.Names.POKE_CHECK, 0.100f);
            m_AnimationPlayer.SetTimeScalar(2.0f);

            Client.Energy -= 0.010f;
        }

        float m_GrappleMeter = 0.0f;
        /// <summary>
        /// Every press adds one to the grapple meter, even when the actor is not free to move, so
        /// mashing during an animation builds the meter.
        /// </summary>
        public void OnGrapplePunchPressed()
        {
            m_Client.RemoveButtonFromQueue();

            ++m_GrappleMeter;

            if (!IsFreeToMove()) return;

            m_AnimationPlayer.Freeze();
            m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_GRAPPLE_PUNCH_ATK, 0.100f);
            // Playback speed comes from the meter passed through NormalizeFloat over 0 to 10,
            // doubled and offset by 0.8; the meter then resets to zero, so the next punch starts
            // building again.
            m_AnimationPlayer.SetTimeScalar(PRIRATIXMath.NormalizeFloat(m_GrappleMeter, 0.0f, 10.0f) * 2.0f + 0.8f);
            m_GrappleMeter = 0.0f;
            Audio.Play(Audio.Sounds.Swish);

            // The victim only plays the punch reaction when the attacker leads by more than 0.33
            // in HP percentage.
            if (Client.HPPercentage - Opponent.HPPercentage > 0.33f)
            {
                Opponent.AnimationPlayer.Freeze();
                Opponent.AnimationPlayer.BlendClip(Animations.Names.FIGHT_GRAPPLE_PUNCH_VIC, ONE_TIMER_TIMING);
            }
        }

        public void OnBlockPressed()
        {
            // Blocking is not available inside a grapple; OnHitByCombat ignores hits while
            // FIGHT_BLOCK plays.
            if (GrappleMode) return;
            if (!IsFreeToMove()) return;
            m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_BLOCK, 0.1f);
        }

        public void OnPunchPressed()
        {
            // Inside a grapple the punch button acts as the grapple punch.
            if (GrappleMode)
            {
                OnGrapplePunchPressed();
                return;
            }
            // A punch needs the actor's forward vector within about 41 degrees of the desired
            // facing, since 0.75 is that angle's cosine.
            if (!IsFreeToMove()) return;

            //Disable combat while not aimed at opponent
            if (Vector3.Dot(Client.Matrix.Forward, PRIRATIXMath.SafeNormalize(DesiredFacingDirection)) >= 0.75f)
            {
                // The button is only consumed when the punch actually starts, so a press while
                // turning stays queued.
                m_Client.RemoveButtonFromQueue();
                if(punchNum == 0)
                    m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_PUNCH, 0.1f);
                else
                    m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_PUNCH_2, 0.1f);
                punchNum++;
                punchNum %= 2;
                Audio.Play(Audio.Sounds.Swish);
            }
        }

        /// <summary>
        /// Grapples the opponent, or breaks an existing grapple, in which case both fighters play
        /// their break clips and both leave grapple mode.
        /// </summary>
        public void OnGrapplePressed()
        {
            if (!IsFreeToMove()) return;

            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();
            m_Client.RemoveButtonFromQueue();

            // Presses during the cooldown are swallowed because the buttons were removed before
            // this check.
            if (MainGame.GameTimeStamp < grapplePressAllowed)
                return;
            grapplePressAllowed = MainGame.GameTimeStamp + 1000.0f;

            if (GrappleMode)
            {
                m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_GRAPPLE_BREAK_ATK, 0.100f);
                Opponent.AnimationPlayer.BlendClip(Animations.Names.FIGHT_GRAPPLE_BREAK_VIC, 0.100f);
                GrappleMode = false;
                Opponent.CNS.GrappleMode = false;
            }
            else if(!GrappleMode)
                m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_GRAPPLE_ATK, 0.1f);
        }

        /// <summary>
        /// Retries a delayed shot. It gives up once the ball is lost and re-arms itself every 16
        /// timestamp units until the actor is free and facing the other team's goal, then starts
        /// the sidearm shot whose DoShot note launches the ball.
        /// </summary>
        public void TryShotAgain()
        {
            if (!Client.HasBall)
                return;

            if (!IsFreeToMove())
            {
                EventScheduler.ScheduleFunction(tryShotFunc, 16.0f);
                return;
            }

            DesiredFacingDirection = Client.OtherTeam.GoalPosition - MyPosition;

            if (Vector3.Dot(DesiredFacingDirection, Client.Matrix.Forward) < 0.0f)
            {
                EventScheduler.ScheduleFunction(tryShotFunc, 16.0f);
            }
            else
            {
                m_AnimationPlayer.BlendClip(Animations.Names.SHOT_SIDEARM, 0.100f);
            }
        }

        /// <summary>
        /// Starts a shot at once when the actor's forward points at least partly toward the goal
        /// (non-negative dot product). Otherwise it sets the facing toward the goal and hands over
        /// to TryShotAgain while the actor turns.
        /// </summary>
        public void OnShotPressed()
        {
            if (!Client.HasBall) return;
            if (!IsFreeToMove()) return;

            m_Client.RemoveButtonFromQueue();

            DesiredFacingDirection = Client.OtherTeam.GoalPosition - MyPosition;

            // TryingToShoot keeps UpdateMovement from replacing the goal-facing direction with the
            // movement direction and from switching run and idle clips until the ball is gone.
            if (Vector3.Dot(DesiredFacingDirection, Client.Matrix.Forward) < 0.0f)
            {
                EventScheduler.ScheduleFunction(tryShotFunc, 1.0f);
                TryingToShoot = true;
            }
            else
            {
                m_AnimationPlayer.BlendClip(Animations.Names.SHOT_SIDEARM, 0.100f);
            }
        }

        /// <summary>
        /// The dive goes sideways: the facing is the cross product of the goal direction and Up, a
        /// horizontal vector at a right angle to the goal line.
        /// </summary>
        public void OnDiveShotPressed()
        {
            if (!Client.HasBall) return;
            if (!IsFreeToMove()) return;

            m_Client.RemoveButtonFromQueue();

            DesiredFacingDirection = Vector3.Cross(PRIRATIXMath.SafeNormalize(Client.OtherTeam.GoalPosition - MyPosition), Vector3.Up);

            if (Client.Brain.State is BrainState.PadControlled)
            {
                Client.Brain.PickShotTarget((Client.Brain.State as BrainState.PadControlled).Pad.RightStick, false);
            }

            // If that sideways vector points behind the actor it is flipped and the mirrored dive
            // is used, so the actor never has to turn more than a quarter turn to dive.
            if (Vector3.Dot(DesiredFacingDirection, Client.Matrix.Forward) < 0.0f)
            {
                DesiredFacingDirection *= -1.0f;
                m_AnimationPlayer.BlendClip(Animations.Names.SHOT_DIVE_MIRROR, 0.100f);
            }
            else
            {
                m_AnimationPlayer.BlendClip(Animations.Names.SHOT_DIVE, 0.100f);
            }
        }

        /// <summary>
        /// Resolves physical contact with another player. Teammates are ignored, and only a checker
        /// playing a body-check clip has any effect. Such a contact may start a fight, knock the
        /// ball loose or knock the actor down.
        /// </summary>
        public void OnHitByPlayer(Actor p)
        {
            if (Client.MyTeam == p.MyTeam) return;

            // A fight starts only when the victim has no ball and is AI-controlled, the checker is
            // inside its pick-fight window and the match clock is running.
            if (p.CNS.PlayingAnim == Animations.Names.BODY_CHECK || p.CNS.PlayingAnim == Animations.Names.BODY_CHECK_MIRROR)
            {
                if (!Client.HasBall &&
                    p.CNS.IsPickingFight() && !Client.IsHumanControlled() && !MatchState.ClockStopped)
                {
                    Scenario.Fight(Client, p);
                }
                else if (Client.HasBall && 
                    PlayingAnim != Animations.Names.PASS_OVERHAND && 
                    PlayingAnim != Animations.Names.PASS_OVERHAND_MIRROR)
                {
                    // diff is the sum of both skills and is taken before the spin boost, so a
                    // spinning handler's tripled skill plus 0.2 can exceed the whole range handed
                    // to RandomFloat.
                    float skill = Client.NormSkill(ClubPlayer.Skills.BALLHANDLING);
                    float diff = skill + p.NormSkill(ClubPlayer.Skills.BODY_CHECKING);
                    if (PlayingAnim == Animations.Names.SPIN ||
                        PlayingAnim == Animations.Names.SPIN_MIRROR)
                    {
                        skill *= 3.0f;
                        skill += 0.2f;
                    }

                    if (PRIRATIXMath.RandomFloat( 0.0f, diff) > skill)
                    {
                        Ball.KnockLoose();
                    }
                }

                // Knockdowns need the victim without the ball and the checker's per-actor cooldown
                // to have expired.
                if (!Client.HasBall &&
                    p.CanBodyCheckTimestamp < MainGame.GameTimeStamp)
                {
                    // normal points from this actor toward the checker; pVel is the checker's
                    // speed toward this actor and myVel this actor's speed toward the checker.
                    Vector3 normal = PRIRATIXMath.SafeNormalize(p.Position - MyPosition);
                    float pVel = Vector3.Dot(-p.Velocity, normal);
                    float myVel = Vector3.Dot(Client.Velocity, normal);
                    // The combined closing speed must exceed 1.5, for example 1.0 from the checker
                    // plus 0.6 from the victim gives 1.6.
                    if (pVel + myVel > 1.5f)
                    {
                        // A hard contact costs the checker a 1200-unit cooldown, raised to 3000 if
                        // the knockdown succeeds; it succeeds when a random number in 0 to 0.70
                        // falls under the checker's body-checking skill.
                        p.CanBodyCheckTimestamp = MainGame.GameTimeStamp + 1200.0f;
                        if (PRIRATIXMath.RandomFloat(0.0f, 0.70f) < p.NormSkill(ClubPlayer.Skills.BODY_CHECKING))
                        {
                            p.CanBodyCheckTimestamp = MainGame.GameTimeStamp + 3000.0f;
                            // x and y place the checker in this actor's frame: checker in front (x
                            // above 0.5) falls back, behind falls forward, left (y below -0.5)
                            // falls right, right falls left. Diagonal contacts between those cones
                            // blend no fall clip, yet the body check is still counted.
                            float x = Vector3.Dot(normal, Client.Matrix.Forward);
                            float y = Vector3.Dot(normal, Client.Matrix.Right);
                            if (x > 0.5f)
                            {
                                m_AnimationPlayer.BlendClip(Animations.Names.FALL_BACK, ONE_TIMER_TIMING);
                            }
                            else if (x < -0.5f)
                            {
                                m_AnimationPlayer.BlendClip(Animations.Names.FALL_FRONT, ONE_TIMER_TIMING);
                            }
                            else if (y < -0.5f)
                            {
                                m_AnimationPlayer.BlendClip(Animations.Names.FALL_RIGHT, ONE_TIMER_TIMING);
                            }
                            else if (y > 0.5f)
                            {
                                m_AnimationPlayer.BlendClip(Animations.Names.FALL_LEFT, ONE_TIMER_TIMING);
                            }

                            p.MyTeam.BodyChecks++;
                            Audio.Play(Audio.Sounds.BodyCheck);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects an object array holding two actors and passes them to Scenario.Fight in that
        /// order.
        /// </summary>
        void StartFight(object arr)
        {
            object[] a = (object[])arr;
            Scenario.Fight((Actor)a[0], (Actor)a[1]);
        }

        /// <summary>
        /// Called from the DoShot note. A pad-controlled actor re-picks ShotTarget from the right
        /// stick unless diving, since OnDiveShotPressed already picked it. Random scatter is then
        /// added and the ball is shot.
        /// </summary>
        public void DoShot()
        {
            if (!Client.HasBall) return;
            Audio.Play(Audio.Sounds.StickSwing);

            if (Client.Brain.State is BrainState.PadControlled &&
                PlayingAnim != Animations.Names.SHOT_DIVE &&
                PlayingAnim != Animations.Names.SHOT_DIVE_MIRROR)
            {
                Client.Brain.PickShotTarget((Client.Brain.State as BrainState.PadControlled).Pad.RightStick, false);
            }

            // Scatter grows with lower accuracy skill and with distance, normalised over 5 to 14
            // units of horizontal distance; X and Y each move by up to plus or minus accuracy
            // times twice the normalised distance.
            float accuracy = 1.0f - Client.NormSkill(ClubPlayer.Skills.SHOT_ACCURACY);
            float distToGoal = PRIRATIXMath.LengthXZ(ShotTarget - MyPosition);
            distToGoal = PRIRATIXMath.NormalizeFloat(distToGoal, 5.0f, 14);
            accuracy *= distToGoal * 2;
            ShotTarget.X += PRIRATIXMath.RandomFloat(-accuracy, accuracy);
            ShotTarget.Y += PRIRATIXMath.RandomFloat(-accuracy, accuracy);

            Ball.Shoot(ShotTarget);
            Client.MyTeam.Shots++;

            // A diving actor keeps the sideways dive facing; anyone else turns toward the goal
            // after the shot.
            if (PlayingAnim != Animations.Names.SHOT_DIVE && 
                PlayingAnim != Animations.Names.SHOT_DIVE_MIRROR)
                DesiredFacingDirection = Client.OtherTeam.GoalPosition - MyPosition;
        }

        /// <summary>
        /// Hands may switch only in a running clip or an idle-with-ball clip, and only when less
        /// than 0.05 of blending remains.
        /// </summary>
        public bool CanSwitchHands()
        {
            if (m_AnimationPlayer.CurrentAnimationInstance.IsRunningAnim ||
                PlayingAnim == Animations.Names.IDLE_WITH_BALL ||
                PlayingAnim == Animations.Names.IDLE_WITH_BALL_MIRROR)
            {
                if (m_AnimationPlayer.BlendTimeLeft < 0.05f)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a goalie save toward spot after a reaction delay; calls while a save is pending
        /// are ignored. The delay lies between skill times 100 and skill times 250, where skill is
        /// 1 minus the normalised skill, so 0.8 gives a delay of 20 to 50.
        /// </summary>
        public void GoalieSave(Vector3 spot)
        {
            if (Saving) return;
            m_SaveSpot = spot;
            Saving = true;
            float skill = 1 - Client.NormSkill(ClubPlayer.Skills.BODY_CHECKING);
            float timer = PRIRATIXMath.RandomFloat(skill * 100.0f, skill * 250.0f);
            EventScheduler.ScheduleFunction(m_SaveFunc, timer);
        }
        /// <summary>
        /// Runs after the delay. The save is chosen from the point ProjectPointOnLine returns for
        /// the goalie's position against the line from the ball to the save spot.
        /// </summary>
        void GoalieSave2()
        {
            Saving = false;
            Vector3 block = Vector3.Zero;
            float scaler = PRIRATIXMath.ProjectPointOnLine(MyPosition, Ball.Position, m_SaveSpot, out block);
            if (block.Y > 0.35f)
            {

                Vector3 diff = Ball.Position - m_SaveSpot;
                // A high save is abandoned when the returned scaler is below 0.75 or the ball is
                // already within 0.5 units of the spot.
                if (scaler < 0.75f || diff.LengthSquared() < (0.50f * 0.50f))
                    return;
                // A projected point on the goalie's left side gives the left dive, anything else
                // the right, both played at 1.2 speed, which UpdateAnimation leaves alone.
                if (Vector3.Dot(block - MyPosition, Client.Matrix.Left) > 0)
                {
                    m_AnimationPlayer.BlendClip(Animations.Names.GOALIE_HIGH_LEFT, 0.100f);
                }
                else
                {
                    m_AnimationPlayer.BlendClip(Animations.Names.GOALIE_HIGH_RIGHT, 0.100f);
                }
                m_AnimationPlayer.SetTimeScalar(1.2f);
            }
            else
            {
                m_AnimationPlayer.BlendClip(Animations.Names.GOALIE_KNEES, 0.100f);
            }
        }

        /// <summary>
        /// True for an overhand pass played either as the full-body clip or as an upper-body
        /// override while running.
        /// </summary>
        public bool IsPassing
        {
            get
            {
                return (PlayingAnim == Animations.Names.PASS_OVERHAND ||
                   PlayingAnim == Animations.Names.PASS_OVERHAND_MIRROR) ||
                   (m_AnimationPlayer.HasUpperBodyOverride &&
                   (m_AnimationPlayer.UpperBodyOverrideAnimation.currentClipName == Animations.Names.PASS_OVERHAND_MIRROR ||
                         m_AnimationPlayer.UpperBodyOverrideAnimation.currentClipName == Animations.Names.PASS_OVERHAND));
            }
        }

        /// <summary>
        /// Called from the DoPass note; only then does the ball leave, so a pass cancelled before
        /// the note never throws.
        /// </summary>
        public void DoPass()
        {
            if (!Client.HasBall) return;

            Ball.PassTo(PassTarget);
            DesiredFacingDirection = PassTarget.Position - MyPosition;
        }

        /// <summary>
        /// Blocked while an upper-body override that is not free to move plays. AI actors also
        /// steer toward PassTarget; both kinds face it.
        /// </summary>
        public void OnPassPressed()
        {
            if (!Client.HasBall) return;
            if (m_AnimationPlayer.HasUpperBodyOverride &&
                !m_AnimationPlayer.UpperBodyOverrideAnimation.FreeToMove)
                return;

            if (!Client.IsHuman)
            {
                DesiredMovement = PRIRATIXMath.SafeNormalize(PassTarget.Position - MyPosition);
            }
            DesiredFacingDirection = PassTarget.Position - MyPosition;
            

            //Quick pass
            Audio.Play(Audio.Sounds.StickSwing);
            // Below 2 units per second the full-body pass with a longer 0.300 blend plays; faster
            // actors get an upper-body override so their legs keep running.
            if (Client.Velocity.LengthSquared() < 2.0f * 2.0f)
                m_AnimationPlayer.BlendClip(Animations.Names.PASS_OVERHAND, 0.300f);
            else
                m_AnimationPlayer.BlendUpperBodyOverride(Animations.Names.PASS_OVERHAND, 0.150f);
            m_Client.RemoveButtonFromQueue();
        }

        /// <summary>
        /// Fight mode skips energy drain and ordinary movement. Otherwise energy drains by one unit
        /// per 45 units of ElapsedTime while the clock runs, and movement is updated before the
        /// animation advances.
        /// </summary>
        public void Update()
        {
            if (Client.FightMode)
            {
                UpdateFightMode();
                return;
            }


            if(!MatchState.ClockStopped)
                Client.Energy -= MainGame.ElapsedTime / 45.0f;
            UpdateMovement();
            UpdateAnimation();
        }

        /// <summary>
        /// The other fighter: Fighter1 unless this actor is Fighter1, then Fighter2.
        /// </summary>
        public Actor Opponent
        {
            get { return (Client != MatchState.Fighter1) ? MatchState.Fighter1 : MatchState.Fighter2; }
        }

        /// <summary>
        /// Per-frame fight logic. Nothing but time-scale reset and player update runs once
        /// FIGHT_FALL is playing, so a knocked-down fighter stays put.
        /// </summary>
        void UpdateFightMode()
        {
            Fan.CheerTime = 5.0f;
            if (PlayingAnim != Animations.Names.FIGHT_FALL)
            {
                m_Client.Physics.UpdateCombat();
                if (GrappleMode)
                {
                    Animations.Names anim = Animations.Names.FIGHT_GRAPPLE_IDLE_ATK;
                    if (IsGrappleVictim)
                    {
                        anim = Animations.Names.FIGHT_GRAPPLE_IDLE_VIC;
                        // The grapple victim is pinned 0.76 units in front of the attacker each
                        // frame.
                        m_Client.Position = Opponent.Position + Opponent.Matrix.Forward * 0.76f;
                    }

                    // Grapple idle only restarts near the end of the current clip, and when the
                    // opponent is already in a grapple idle the new clip jumps to the opponent's
                    // time so both bodies move in step.
                    if (PlayingAnim != anim &&
                        m_AnimationPlayer.CurrentAnimationInstance.TimeLeft < 0.1f)
                    {
                        m_AnimationPlayer.BlendClip(anim, 0.100f, true);
                        if (Opponent.CNS.PlayingAnim == Animations.Names.FIGHT_GRAPPLE_IDLE_ATK ||
                            Opponent.CNS.PlayingAnim == Animations.Names.FIGHT_GRAPPLE_IDLE_VIC)
                            m_AnimationPlayer.CurrentAnimationInstance.SetTime(Opponent.AnimationPlayer.CurrentAnimationInstance.currentTimeValue);
                    }
                }
                else if (IsFreeToMove())
                {
                    Animations.Names anim = Animations.Names.FIGHT_IDLE;
                    // Desired movement is projected on the fighter's forward and right axes;
                    // forward and back take priority over sideways, and anything under 0.5 on both
                    // keeps FIGHT_IDLE.
                    float fwd = Vector3.Dot(Client.Matrix.Forward, DesiredMovement);
                    float right = Vector3.Dot(Client.Matrix.Right, DesiredMovement);
                    if (fwd > 0.5f)
                    {
                        anim = Animations.Names.FIGHT_JUMP_FRONT;
                    }
                    else if (fwd < -0.5f)
                    {
                        anim = Animations.Names.FIGHT_JUMP_BACK;
                    }
                    else if (right > 0.5f)
                    {
                        anim = Animations.Names.FIGHT_WALK_RIGHT;
                    }
                    else if (right < -0.5f)
                    {
                        anim = Animations.Names.FIGHT_WALK_LEFT;
                    }

                    if (PlayingAnim != anim)
                        m_AnimationPlayer.BlendClip(anim, 0.100f, true);
                }
                else if (m_AnimationPlayer.CurrentAnimationInstance.TimeLeft < 0.100f)
                {
                    m_AnimationPlayer.BlendClip(Animations.Names.FIGHT_IDLE, 0.100f, true);
                }
                // CombatMovement comes from CombatMove notes, is doubled and applied in the
                // fighter's own frame, Z along forward and X along right.
                Vector3 movement = m_AnimationPlayer.CurrentAnimationInstance.CombatMovement * 2.0f;
                if (movement.LengthSquared() > 0)
                {
                    m_Client.Position += (m_Client.Matrix.Forward * movement.Z + m_Client.Matrix.Right * movement.X) * MainGame.ElapsedTime;
                }
                DesiredFacingDirection = PRIRATIXMath.SafeNormalize(Opponent.Position - MyPosition);
                // Turning pauses during punches so a swing cannot track a dodging opponent.
                if (PlayingAnim != Animations.Names.FIGHT_PUNCH && PlayingAnim != Animations.Names.FIGHT_PUNCH_2)
                    UpdateTurning();
            }
            // Fight clips always play at normal speed.
            m_AnimationPlayer.SetTimeScalar(1.0f);
            m_AnimationPlayer.Update(MainGame.ElapsedTime);
        }

        /// <summary>
        /// Free only on the ground and when the current animation instance reports FreeToMove, a
        /// flag the FreeToMove notes set.
        /// </summary>
        public bool IsFreeToMove()
        {
            if (IsInAir()) return false;
            return (m_AnimationPlayer.CurrentAnimationInstance.FreeToMove);
        }

        public void OnCombatAttackConnect(ActorPhysics.CombatCollision col)
        {

        }

        public void FightReset()
        {
            m_Client.CurrentHP = m_Client.MaxHP;
            
            m_GrappleMeter = 0.0f;
            m_Client.FightMode = true;
            GrappleMode = false;

        }

        /// <summary>
        /// Applies a combat hit. Nothing happens outside fight mode, while blocking or once fallen.
        /// A null collision, as from ForceHit, uses the default reaction and 5 damage.
        /// </summary>
        public void OnHitByCombat(ActorPhysics.CombatCollision col)
        {
            if (!m_Client.FightMode) return;
            if (m_AnimationPlayer.CurrentClipName == Animations.Names.FIGHT_BLOCK) return;
            if (m_AnimationPlayer.CurrentClipName == Animations.Names.FIGHT_FALL) return;
            Animations.Names attackName = Animations.Names.FIGHT_PUNCH_REACT;
            int damage = 5;
            if (col != null)
            {
                if (col.Attacker is Actor)
                {
                    // Damage is read from the attacker's current animation instance and then
                    // cleared there, so one swing cannot hurt twice through repeated collisions.
                    attackName = (col.Attacker as Actor).CNS.VictimAnimation;
                    damage = (col.Attacker as Actor).CNS.AnimationPlayer.CurrentAnimationInstance.Damage;
                    if (damage > 0)
                        damage = 5;
                    (col.Attacker as Actor).CNS.AnimationPlayer.CurrentAnimationInstance.Damage = 0;
                }

                // A hit matching the reaction already playing is ignored if the victim would
                // survive; the attacker's reaction clip is used only for this check, as the
                // blended reaction becomes FIGHT_PUNCH_REACT below.
                if (PlayingAnim == attackName && m_Client.CurrentHP - damage > 0)
                    return;

                ++m_Pain;

                attackName = Animations.Names.FIGHT_PUNCH_REACT;
                Actor atk = col.Attacker as Actor;

                // A hit landing during the grapple attempt puts both fighters into grapple mode
                // with this actor as victim, seeds the meter at 2 and does no damage.
                if (atk.CNS.PlayingAnim == Animations.Names.FIGHT_GRAPPLE_ATK)
                {
                    atk.CNS.IsGrappleVictim = false;
                    atk.CNS.GrappleMode = true;
                    IsGrappleVictim = true;
                    m_GrappleMeter = 2.0f;
                    GrappleMode = true;
                    attackName = Animations.Names.FIGHT_GRAPPLE_VIC;
                    damage = 0;
                }
            }

            if (damage > 0)
            {
                Audio.Play(Audio.Sounds.Punch);
                Audio.Play(Audio.Sounds.HomeSave);
                m_Client.CurrentHP -= damage;
                // At zero HP the fall clip replaces the reaction and both fighters leave grapple
                // mode.
                if (m_Client.CurrentHP <= 0)
                {
                    attackName = Animations.Names.FIGHT_FALL;
                    GrappleMode = false;
                    Opponent.CNS.GrappleMode = false;
                }
                m_Client.Physics.ActivateDefaultPrimitives();
                Opponent.Physics.ActivateDefaultPrimitives();
            }

            // Buttons buffered before the hit are discarded so they do not fire after the
            // reaction.
            m_Client.Pad.ClearButtonQueue();

            float blendTime = 0.100f;
            // A knockdown ends the fight: fans celebrate, controls lock, the loser's energy is
            // emptied and the winner's filled, and a face-off is scheduled 3500 units later.
            if (attackName == Animations.Names.FIGHT_FALL)
            {
                blendTime = ONE_TIMER_TIMING;
                GamePlay.CurrentScene.FansCelebrate();
                MatchState.BlockedControls = true;
                Client.Energy = 0.0f;
                Opponent.Energy = 1.0f;
                EventScheduler.ScheduleFunction(Scenario.FaceOff, null, 3500.0f);
                HUD.Get().StopFight();
            }
            else if (col == null)
                return;
            // Only collision hits and knockdowns reach the blend; a non-fatal null hit deals
            // damage without a reaction clip.
            m_AnimationPlayer.BlendClip(attackName, blendTime);
        }

        /// <summary>
        /// Sets a horizontal velocity that covers dest in time seconds, capped at maxSpeed;
        /// UpdateMovement adds it to the position until the time runs out. For 3 units over 0.35
        /// the raw speed is about 8.6, capped to 2.0 with maxSpeed 2.
        /// </summary>
        private void SnapTo(Vector3 dest, float time, float maxSpeed)
        {
            // A time of zero or less cancels any snap in progress.
            if (time <= 0.0f)
            {
                m_SnapVelTime = 0.0f;
                return;
            }
            Vector3 disp = dest - (m_Client.Position);
            disp.Y = 0.0f;
            m_SnapVel = disp / time;
            if (m_SnapVel.LengthSquared() > maxSpeed * maxSpeed)
            {
                m_SnapVel = PRIRATIXMath.SafeNormalize(m_SnapVel);
                m_SnapVel *= maxSpeed;
            }
            m_SnapVelTime = time;

            // A NaN component in the computed snap velocity cancels the snap instead of moving the
            // actor.
            if (float.IsNaN(m_SnapVel.X) ||
                float.IsNaN(m_SnapVel.Y) ||
                float.IsNaN(m_SnapVel.Z))
            {
                m_SnapVel = Vector3.Zero;
                m_SnapVelTime = 0.0f;
            }
        }

        public Vector3 SnapVel
        {
            get { return m_SnapVel; }
        }

        /// <summary>
        /// Remaining snap time, counted down in UpdateMovement and floored at zero.
        /// </summary>
        private float m_SnapVelTime = 0.0f;
        public float SnapVelTime
        {
            get { return m_SnapVelTime; }
            set { m_SnapVelTime = value; }
        }

        /// <summary>
        /// Movement intent in world space; UpdateMovement normalises it when its squared length
        /// exceeds 0.5 and zeroes it when the actor may not move.
        /// </summary>
        public Vector3 DesiredMovement
        {
            get { return m_DesiredMovement; }
            set
            {
                // Throws when X is NaN; Y and Z are not checked.
                if (float.IsNaN(value.X))
                {
                    throw new Exception("NAN");
                }
                m_DesiredMovement = value;
            }
        }

        public Actor Client
        {
            get { return m_Client; }
        }

        public Vector3 MyPosition
        {
            get { return m_Client.Position; }
        }

        /// <summary>
        /// Stored heading in radians, wrapped into 0 to two pi. Setting 7.0 stores about 0.717 and
        /// setting -1.0 stores about 5.283.
        /// </summary>
        public float Heading
        {
            get { return m_Heading; }
            set
            {
                m_Heading = value;
                while (m_Heading > MathHelper.TwoPi)
                {
                    m_Heading -= MathHelper.TwoPi;
                }
                while (m_Heading < 0.0f)
                {
                    m_Heading += MathHelper.TwoPi;
                }

            }
        }

        public AnimationPlayer AnimationPlayer
        {
            get { return m_AnimationPlayer; }
        }

        public float Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public Vector3 DesiredFacingDirection
        {
            get { return m_DesiredFacingDirection; }
            set 
            { 
                m_DesiredFacingDirection = value;
            }
        }

        /// <summary>
        /// Clears movement and speed, faces the world origin, restores the default physics
        /// primitives and drops pending animation notes.
        /// </summary>
        public void Reset()
        {
            m_DesiredMovement = Vector3.Zero;
            m_Speed = 0;
            m_TurnRate = 0;
            m_DesiredFacingDirection = (Vector3.Zero - m_Client.Position);
            m_DesiredFacingDirection = PRIRATIXMath.SafeNormalize(m_DesiredFacingDirection);
            
            float angle = (float)Math.Acos(-m_DesiredFacingDirection.Z);
            if (m_DesiredFacingDirection.X > 0)
                angle = MathHelper.TwoPi - angle;

            Client.Physics.ActivateDefaultPrimitives();
            m_AnimationNotes.Clear();
        }

        float m_HeadYaw = 0;
        float m_HeadPitch = 0;
        public bool AutoFace = true;

        /// <summary>
        /// Eases head yaw toward its target by at most 2 times speed per call and pitch by at most
        /// speed, where speed is 5 times ElapsedTime. The player receives half of the yaw.
        /// </summary>
        void UpdateHeadTracking()
        {
            float speed = 5.0f * MainGame.ElapsedTime;
            Vector3 dir = Vector3.Zero;
            dir.Y /= 2.0f;

            float yawTarget = 0;
            if (DoHeadTracking)
            {
                yawTarget = PRIRATIXMath.DiffHeadings(m_Heading, PRIRATIXMath.ConvVecHeading(dir));
                if (Math.Abs(yawTarget) > MathHelper.PiOver2 || dir.LengthSquared() < 0.001f)
                {
                    yawTarget = 0;
                    DoHeadTracking = false;
                }
            }

            yawTarget = MathHelper.Clamp(yawTarget - m_HeadYaw, -speed * 2, speed * 2);
            m_HeadYaw += yawTarget;
            m_AnimationPlayer.HeadYaw = m_HeadYaw / 2.0f;

            if (DoHeadTracking)
            {
                dir.X = (float)Math.Sqrt(dir.Z * dir.Z + dir.X * dir.X);
                dir.Z = dir.Y;

                yawTarget = -PRIRATIXMath.DiffHeadings(MathHelper.PiOver2, PRIRATIXMath.ConvVecHeading(dir));
                if (Math.Abs(yawTarget) > MathHelper.PiOver2)
                {
                    yawTarget = 0;
                }

                yawTarget = MathHelper.Clamp(yawTarget, -MathHelper.PiOver2, MathHelper.PiOver2);
            }

            yawTarget = MathHelper.Clamp(yawTarget - m_HeadPitch, -speed, speed);
            m_HeadPitch += yawTarget;
            m_AnimationPlayer.HeadPitch = m_HeadPitch;

            // Tracking is re-enabled each call, so a frame that turned it off only affects that
            // frame.
            DoHeadTracking = true;

        }

        /// <summary>
        /// Goalies idle in GOALIE_IDLE; every other actor uses IDLE_WITH_BALL whether or not it
        /// holds the ball.
        /// </summary>
        Animations.Names GetIdleAnim()
        {


            if (Client.IsGoalie)
                return Animations.Names.GOALIE_IDLE;

            return Animations.Names.IDLE_WITH_BALL;
        }

        public bool IgnorePlayerCollisions
        {
            get
            {
                // And binds tighter than or: collisions are ignored during face-offs, or during a
                // fight for actors not taking part in it.
                return GamePlay.Get().FaceOffMode || MatchState.FightMode && !Client.FightMode;
            }
        }

        /// <summary>
        /// Chooses playback speed for the current clip, then advances the player; the update must
        /// stay last so it uses the scalar set this frame.
        /// </summary>
        public void UpdateAnimation()
        {
            // A finished one-shot clip, past 0.995 of its length and not blending, returns to idle
            // with a 0.2 blend.
            if (!m_AnimationPlayer.IsLooping() && m_AnimationPlayer.NormalizedAnimationTime >= 0.995f && !m_AnimationPlayer.IsBlending())
            {
                m_AnimationPlayer.BlendClip(GetIdleAnim(), 0.2f, true);
            }

            // Running clips speed up with velocity, normalised over 4 to 8 units per second and
            // mapped between the tweakable minRunScalar (default 1) and maxRunScalar (default 3).
            if (m_AnimationPlayer.CurrentAnimationInstance.IsRunningAnim)
            {
                float norm = PRIRATIXMath.NormalizeFloat(Client.Velocity.Length(), 4.0f, 8.0f);
                float minV = Tweaker.UpdateValue("CNS", "minRunScalar", 1.0f);
                float maxV = Tweaker.UpdateValue("CNS", "maxRunScalar", 3.0f);
                m_AnimationPlayer.SetTimeScalar(minV + norm * (maxV - minV));
            }
            else if (PlayingAnim == Animations.Names.FACEOFF_IDLE)
            {
                // The face-off idle slows to 0.3 speed after 40 percent of its length, holding the
                // crouch until OnStopFaceOff.
                if (m_AnimationPlayer.NormalizedAnimationTime > 0.4f)
                    m_AnimationPlayer.SetTimeScalar(0.3f);
                else
                    m_AnimationPlayer.SetTimeScalar(1.0f);
            }
            else if (PlayingAnim != Animations.Names.BODY_CHECK && 
                PlayingAnim != Animations.Names.BODY_CHECK_MIRROR && 
                PlayingAnim != Animations.Names.GOALIE_HIGH_LEFT && 
                PlayingAnim != Animations.Names.GOALIE_HIGH_RIGHT && 
                PlayingAnim != Animations.Names.SPIN && 
                PlayingAnim != Animations.Names.SPIN_MIRROR && 
                PlayingAnim != Animations.Names.FIGHT_GRAPPLE_PUNCH_ATK &&
                PlayingAnim != Animations.Names.POKE_CHECK &&
                PlayingAnim != Animations.Names.POKE_CHECK_MIRROR)
            {
                // Clips whose speed was set on start (body check, high goalie saves, spin, grapple
                // punch, poke check) are skipped so that speed lasts the whole clip; everything
                // else plays at 1.0.
                m_AnimationPlayer.SetTimeScalar(1.0f);
            }

            m_AnimationPlayer.Update(MainGame.ElapsedTime); // Last!
        }

        /// <summary>
        /// Turns the heading toward the desired facing at a limited rate and rebuilds the actor's
        /// matrix from it. Short facing vectors and falling clips leave the heading unchanged.
        /// </summary>
        private void UpdateTurning()
        {
            if (m_DesiredFacingDirection.LengthSquared() < 0.5f)
            {
                return;
            }

            if (m_AnimationPlayer.CurrentAnimationInstance.IsFallingAnim)
            {
                return;
            }

            // The stored facing is flattened and normalised in place, so later readers of
            // DesiredFacingDirection see the horizontal unit vector.
            m_DesiredFacingDirection.Y = 0;
            m_DesiredFacingDirection = PRIRATIXMath.SafeNormalize(m_DesiredFacingDirection);
            // Heading 0 faces negative Z and grows clockwise seen from above: (0,0,-1) gives 0,
            // while (1,0,0) gives acos(0), pi over 2, mirrored to three pi over 2 because X is
            // positive.
            float desiredHeading = (float)Math.Acos(-m_DesiredFacingDirection.Z);
            if (m_DesiredFacingDirection.X > 0)
                desiredHeading = MathHelper.TwoPi - desiredHeading;

            float turnAmount = PRIRATIXMath.DiffHeadings(m_Heading, desiredHeading);

            if (turnAmount != 0)
            {
                m_TurnRate = Settings.TurnRate;
                float ta = Math.Abs(turnAmount);
                // Turns larger than 45 degrees raise the rate by up to 2.5 times, scaled by where
                // the turn falls between 45 and 90 degrees; catching a pass doubles it again.
                if (ta > MathHelper.PiOver4)
                {
                    m_TurnRate *= 1.0f + PRIRATIXMath.NormalizeFloat(ta, MathHelper.PiOver4, MathHelper.PiOver2) * 1.5f;
                }
                if (Client.Brain.IsCatchingPass)
                    m_TurnRate *= 2.0f;

                // One frame turns at most rate times ElapsedTime, so with the default 3.0 and
                // 0.016 seconds that is 0.048 radians.
                turnAmount = MathHelper.Clamp(turnAmount, -m_TurnRate * MainGame.ElapsedTime,
                                                                        m_TurnRate * MainGame.ElapsedTime);
                m_Heading += turnAmount;

                if (m_Heading < 0)
                    m_Heading += MathHelper.TwoPi;
                else if(m_Heading > MathHelper.TwoPi)
                    m_Heading -= MathHelper.TwoPi;

                Matrix mat = m_Client.Matrix;
                // Forward is rebuilt from the heading plus pi: heading 0 gives (0,0,-1) and three
                // pi over 2 gives (1,0,0), matching the acos mapping above; Right is Forward
                // crossed with Up.
                mat.Forward = new Vector3((float)Math.Sin(m_Heading + MathHelper.Pi), 0, (float)Math.Cos(m_Heading + MathHelper.Pi));
                mat.Right = Vector3.Cross(mat.Forward, mat.Up);
                m_Client.Matrix = mat;
            }
            else
            {
                m_TurnRate = 0;
            }
        }

        public bool IsDodging()
        {
            return false;
        }

        private bool IsIdleAnim(Animations.Names name)
        {
            return false;
        }

        /// <summary>
        /// Blends into the face-off crouch that UpdateAnimation slows down.
        /// </summary>
        public void FaceOff()
        {
            m_AnimationPlayer.BlendClip(Animations.Names.FACEOFF_IDLE, ONE_TIMER_TIMING);
        }

        /// <summary>
        /// Ends the face-off. Every face-off actor gets a 1000-unit delay before it can take the
        /// ball. On the winning side (team direction and winner direction share a sign) the ball is
        /// released and sent away.
        /// </summary>
        public void OnStopFaceOff()
        {
            if (PlayingAnim == Animations.Names.FACEOFF_IDLE)
            {
                Client.CanGetBallTime = MainGame.GameTimeStamp + 1000.0f;
                if (Client.MyTeam.Direction * GamePlay.Get().FaceoffWinnerDirection > 0)
                {
                    Ball.Owner = null;
                    Vector3 dir = Client.Matrix.Backward;
                    if(Client.Brain.State is BrainState.PadControlled)
                    {
                        BrainState.PadControlled pc = Client.Brain.State as BrainState.PadControlled;
                        // A left stick pushed past 0.5 squared length replaces the default
                        // backward direction; under the sideline camera the stick axes are rotated
                        // a quarter turn to match the screen.
                        if (pc.Pad.LeftStick.LengthSquared() > 0.5f)
                        {
                            dir.X = pc.Pad.LeftStick.X;
                            dir.Z = pc.Pad.LeftStick.Y;

                            if (GamePlay.MainCamera.Controller is SidelineCamera)
                            {
                                dir.X = pc.Pad.LeftStick.Y;
                                dir.Z = -pc.Pad.LeftStick.X;
                            }
                        }
                    }
                    // The ball is aimed 6 units along that direction and 1 unit down, at ground
                    // speed 10.
                    Ball.TargetGroundspeed(Ball.Position + dir * 6.0f + Vector3.Down * 1.0f, 10.0f);
                }
                m_AnimationPlayer.BlendClip(GetIdleAnim(), 0.3f);
            }
        }

        /// <summary>
        /// True only while a high catch plays as an upper-body override.
        /// </summary>
        public bool IsCatching
        {
            get
            {
                return (m_AnimationPlayer.HasUpperBodyOverride &&
                    (m_AnimationPlayer.UpperBodyOverrideAnimation.currentClipName == Animations.Names.CATCH_HIGH ||
                    m_AnimationPlayer.UpperBodyOverrideAnimation.currentClipName == Animations.Names.CATCH_HIGH_MIRROR));
            }
        }

        /// <summary>
        /// Per-frame skater and goalie movement: applies blocked controls, picks up or catches the
        /// ball, turns, integrates velocity against the speed cap, picks run, idle or goalie-step
        /// clips and applies any snap.
        /// </summary>
        private void UpdateMovement()
        {
            // The cap is MaxSpeed times 0.75, plus 0.15 times the energy normalised over 0 to 0.5,
            // plus 0.25 times speed skill. With both normalised terms at 1 and MaxSpeed 5 it is
            // 1.15 times 5, or 5.75, and movementScalar is 1.15.
            float maxSpeed = ((((0.75f + PRIRATIXMath.NormalizeFloat(Client.Energy, 0.0f, 0.50f) * 0.15f) + 0.25f * Client.NormSkill(ClubPlayer.Skills.SPEED)) * Settings.MaxSpeed));
            float movementScalar = maxSpeed / Settings.MaxSpeed;

            // While controls are locked the actor stands still and faces the ball, or the other
            // goal when carrying it.
            if (MatchState.BlockedControls)
            {
                DesiredMovement = Vector3.Zero;
                DesiredFacingDirection = Ball.Position - MyPosition;
                if (Client.HasBall)
                {
                    DesiredFacingDirection = Client.OtherTeam.GoalPosition - MyPosition;
                }
            }
            // Spinning actors and any actor under the celebration camera move at a fixed cap of
            // 3.5 plus 1.5 times movementScalar; the celebration clips may move while not free.
            if ((PlayingAnim == Animations.Names.SPIN || PlayingAnim == Animations.Names.SPIN_MIRROR) ||
                    GamePlay.MainCamera.Controller is CelebCam)
            {
                maxSpeed = (3.5f + 1.5f * movementScalar);
            }
            else if (!IsFreeToMove() && PlayingAnim != Animations.Names.CELEB_BIRD && PlayingAnim != Animations.Names.CELEB_JUMP)
            {
                DesiredMovement = Vector3.Zero;
            }

            if (DesiredMovement.LengthSquared() > 0.5f)
            {
                DesiredMovement = PRIRATIXMath.SafeNormalize(DesiredMovement);
                // Goalies, actors catching a pass and actors waiting to shoot keep their own
                // facing instead of looking where they move.
                if (!Client.IsGoalie && !Client.Brain.IsCatchingPass && !TryingToShoot)
                {
                    DesiredFacingDirection = DesiredMovement;
                }
            }

            if (TryingToShoot)
            {
                if (!Client.HasBall)
                    TryingToShoot = false;
            }

            // Once the catching actor holds the ball the catch override is marked free, so the
            // actor can move and act again.
            if (Client.HasBall && IsCatching)
            {
                m_AnimationPlayer.CurrentAnimationInstance.FreeToMove = true;
            }

            if (!Ball.GoalPhysics)
            {
                if (IsFreeToMove() && !Ball.HasOwner && Client.CanGetBall())
                {
                    float dummy = 0;
                    // The ball's position 0.35 ahead at its current velocity is used for the
                    // ground pickup test.
                    Vector3 intersectPoint = Ball.Position + Ball.Velocity * 0.35f;
                    if (PRIRATIXMath.LengthSq2D((MyPosition) - (intersectPoint)) < (1.5f * 1.5f) && Ball.Position.Y < 0.40f)
                    {
                        // A low ball (below 0.40) within 1.5 units horizontally starts the pickup:
                        // the actor faces the predicted point, stops and snaps to a point 1.4
                        // units short of it.
                        m_AnimationPlayer.BlendClip(Animations.Names.PICK_UP_BALL, 0.100f);
                        DesiredFacingDirection = intersectPoint - MyPosition;
                        DesiredMovement = Vector3.Zero;
                        Vector3 aim2Ball = DesiredFacingDirection;
                        if (aim2Ball.LengthSquared() < 0.01f)
                            aim2Ball = Client.Matrix.Backward;
                        SnapTo(intersectPoint + -PRIRATIXMath.SafeNormalize(aim2Ball) * 1.4f, 0.4f, 10.0f);
                    }
                    else if (PRIRATIXMath.LengthSq2D((MyPosition) - (Ball.Position)) < (6.0f * 6.0f) && 
                        Ball.Position.Y > 0.6f && !Client.IsGoalie && Ball.Velocity.LengthSquared() > 0.0f &&
                        PRIRATIXMath.SphereRayIntersect(MyPosition, 0.5f, new Vector3(Ball.Position.X, 0.0f, Ball.Position.Z),
                                new Vector3(Ball.Velocity.X, 0, Ball.Velocity.Z), ref dummy) &&
                                !float.IsInfinity(dummy))
                    {
                        // A high ball within 6 units whose flattened path crosses a 0.5-radius
                        // circle around the actor is tracked; the catch override starts when the
                        // horizontal distance over horizontal speed, its time to arrive, falls
                        // under 0.75.
                        DesiredFacingDirection = Ball.Position - MyPosition;
                        if (PRIRATIXMath.LengthXZ(MyPosition - Ball.Position) / 
                            PRIRATIXMath.LengthXZ(Ball.Velocity) < 0.75f)
                        {
                            m_AnimationPlayer.BlendUpperBodyOverride(Animations.Names.CATCH_HIGH, ONE_TIMER_TIMING);
                        }
                    }
                }
            }

            UpdateTurning();
            float lastSpeed = Client.Velocity.Length();
            Vector3 velocity = Client.Velocity;
            // Each frame removes Deceleration times ElapsedTime of the velocity, about 8 percent
            // at 5.0 and 0.016 seconds, then adds acceleration along the desired movement.
            velocity -= velocity * MainGame.ElapsedTime * Settings.Deceleration;
            velocity += DesiredMovement * Settings.Acceleration * (movementScalar) * MainGame.ElapsedTime;
            // Velocity above the cap is scaled back to exactly maxSpeed in its current direction.
            if(velocity.LengthSquared() > maxSpeed * maxSpeed) 
            {
                velocity = PRIRATIXMath.SafeNormalize(velocity) * maxSpeed;
            }
            Client.Velocity = velocity;
            float newSpeed = velocity.Length();

            if (Client.IsGoalie)
            {
                if (IsFreeToMove())
                {
                    Animations.Names step = Animations.Names.GOALIE_IDLE;
                    // Goalies side-step by the sign of velocity along their right axis once
                    // squared speed exceeds 0.05, otherwise idle.
                    if (Client.Velocity.LengthSquared() > 0.05f)
                    {
                        float dot = Vector3.Dot(Client.Velocity, Client.Matrix.Right);
                        if (dot > 0)
                        {
                            step = Animations.Names.GOALIE_STEP_RIGHT;
                        }
                        else
                        {
                            step = Animations.Names.GOALIE_STEP_LEFT;
                        }
                    }

                    if (PlayingAnim != step)
                        m_AnimationPlayer.BlendClip(step, 0.100f, true);
                }
            }
            else if (!TryingToShoot)
            {
                if (m_AnimationPlayer.CurrentAnimationInstance.IsRunningAnim)
                {
                    // A running actor returns to idle once it is slowing and under 2 units per
                    // second.
                    if (newSpeed <= lastSpeed && newSpeed < 2.0f)
                    {
                        m_AnimationPlayer.BlendClip(GetIdleAnim(), 0.21f, true);
                        Client.Velocity = Client.Velocity * MainGame.ElapsedTime * Settings.Deceleration;
                    }
                    else
                    {
                        // A running clip whose mirror state disagrees with LeftHandMode is blended
                        // again by its base name, and a cradle run becomes a plain run once the
                        // ball is lost.
                        if (PlayingAnim == Animations.Names.RUN && LeftHandMode ||
                            PlayingAnim == Animations.Names.RUN_MIRROR && !LeftHandMode)
                        {
                            m_AnimationPlayer.BlendClip(Animations.Names.RUN, 0.2f, true);
                        }
                        else if(PlayingAnim == Animations.Names.CRADLE_RUN && LeftHandMode ||
                            PlayingAnim == Animations.Names.CRADLE_RUN_MIRROR && !LeftHandMode)
                        {
                            m_AnimationPlayer.BlendClip(Animations.Names.CRADLE_RUN, 0.2f, true);
                        }
                        if (!Client.HasBall && (PlayingAnim == Animations.Names.CRADLE_RUN || PlayingAnim == Animations.Names.CRADLE_RUN_MIRROR))
                        {
                            m_AnimationPlayer.BlendClip(Animations.Names.RUN, 0.100f, true);
                        }
                    }
                }
                else if (newSpeed > lastSpeed && IsFreeToMove() && !Client.IsGoalie)
                {
                    // An actor that is speeding up and free starts running, carrying the ball in a
                    // cradle run when it has it.
                    m_AnimationPlayer.BlendClip(Client.HasBall ? Animations.Names.CRADLE_RUN : Animations.Names.RUN, ONE_TIMER_TIMING, true);
                }
            }

            // The snap moves the actor on top of its normal velocity, and the remaining snap time
            // is counted down and floored at zero.
            if (m_SnapVelTime > 0)
            {
                float snapVelT = Client.CNS.SnapVelTime;
                Client.Position += m_SnapVel * MainGame.ElapsedTime;

                snapVelT -= MainGame.ElapsedTime;
                snapVelT = Math.Max(snapVelT, 0.0f);
                Client.CNS.SnapVelTime = snapVelT;
            }
            Client.Position += Client.Velocity * MainGame.ElapsedTime;
        }

        /// <summary>
        /// Stores the callback with an absolute due time: the current game timestamp plus
        /// timeToCall.
        /// </summary>
        private void ScheduleAnimationNote(CallBackFunction func, object param, float timeToCall)
        {
            m_AnimationNotes.Add(new ScheduledFunction(func, param, timeToCall + MainGame.GameTimeStamp));
        }

        /// <summary>
        /// Tunable movement constants loaded into Settings through Tweaker; MaxSpeed, TurnRate,
        /// Acceleration and Deceleration feed UpdateMovement and UpdateTurning.
        /// </summary>
        public class TweakVars
        {
            public float GRAVITY = 9.8f;

            public float MaxSpeed = 5.0f;
            public float TurnRate = 3.0f;
            public float Acceleration = 5.0f;
            public float Deceleration = 5.0f;
        }
    }
}
