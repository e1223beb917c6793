/*
 * Runs one player's behaviour after a goal. Reset picks one of three celebrations and schedules
 * Flair after a delay. Flair plays the matching clip only if this player scored, and later zeroes
 * his movement through StopMoving. Each frame, Update places the player by role: opponents and
 * goalies make room and face the scorer, the scorer heads for his own team's goal position until
 * his flair fires, and teammates gather three units behind the scorer.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace PRIRATIX.BrainState {
    class CelebrateGoal : State {
        bool DoneFlair;
        int chosenFlair;

        public override void Reset() {
            base.Reset();

            // Rolls below 35 choose the jump after 1700, rolls 35 to 69 choose the bird after
            // 3300, and higher rolls choose the fist after 2000; each delay is paired with its
            // flair here.
            int flair = PRIRATIXMath.RandomInt(1, 100);
            if(flair < 35) {
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(Flair), 1700);
                chosenFlair = 1;
            }
            else if(flair < 70) {
                chosenFlair = 0;
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(Flair), 3300);
            }
            else {
                chosenFlair = 2;
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(Flair), 2000);
            }
            // Cleared on every reset so that a scorer from an earlier goal runs toward goal again.
            DoneFlair = false;
        }


        private void Flair() {
            // Flair is scheduled for every player in this state, so only the player who scored
            // acts when it fires.
            if(Ball.GoalScorer == Client) {
                DoneFlair = true;


                if(chosenFlair == 0) {
                    Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_BIRD, 0.1f);
                    EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 2000);
                }
                else if(chosenFlair == 1) {
                    Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_JUMP, 0.25f);
                    EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 250);
                }
                else {
                    Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_FIST, 0.25f);
                    EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 400);
                }
            }
        }

        private void StopMoving() {
            CNS.DesiredMovement = Vector3.Zero;
        }

        public override void Update() {
            // Goalies take this branch even when they are on the scorer's team.
            if(Ball.GoalScorer != null && (Ball.GoalScorer.MyTeam != MyTeam ||
              Client.IsGoalie)) {
                // Measures from a point two units in front of the scorer, so the space ahead of
                // him is kept clear.
                Vector3 toScorer = Position - Ball.GoalScorer.Position;
                toScorer -= Ball.GoalScorer.Matrix.Forward * 2;
                if(toScorer.LengthSquared() < 16) {
                    // Within 4 units, which is 16 squared, the player steps 5 units further out
                    // along that line.
                    Brain.MoveTo(Position + PRIRATIXMath.SafeNormalize(toScorer) * 5.0f);
                }
                else {
                    CNS.DesiredMovement = Vector3.Zero;
                    CNS.DesiredFacingDirection = Ball.GoalScorer.Position - Position;
                }
            }
            else if(Ball.GoalScorer == Client) {
                if(!DoneFlair) {
                    Brain.MoveTo(MyTeam.GoalPosition);
                }
            }
            else if(Ball.GoalScorer != null) {
                Vector3 toMe = PRIRATIXMath.SafeNormalize(Position - Ball.GoalScorer.Position);
                // prevent from turning around
                float amt = Vector3.Dot(toMe, Ball.GoalScorer.Matrix.Backward);
                // A negative dot means the teammate is ahead of the scorer. Adding -2·amt·Backward
                // mirrors the direction to his back without changing its length: Forward, with amt
                // -1, becomes Forward + 2·Backward, which is Backward.
                if(amt < 0) {
                    toMe += Ball.GoalScorer.Matrix.Backward * amt * -2;
                }

                Brain.MoveTo(Ball.GoalScorer.Position + toMe * 3);
            }
        }
    }
}
