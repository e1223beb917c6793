/*
 * Drives the win celebration. Reset picks a run target within ±3 on X and Z. While the player is
 * free to move, Update runs him toward it and calls Flair whenever MoveTo returns less than 6.
 * Flair blends one of three clips, schedules StopMoving and picks a new target within ±2; a
 * goalie's target is his current position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX.BrainState {
    class CelebrateWin : State {
        bool DoneFlair = false;
        int chosenFlair;
        Vector3 runPosition;

        public override void Reset() {
            base.Reset();
            
            runPosition = 
                new Vector3(PRIRATIXMath.RandomFloat(-3, 3), 0, 
                            PRIRATIXMath.RandomFloat(-3, 3));
            DoneFlair = false;
        }

        private void Flair() {
            int amt = PRIRATIXMath.RandomInt(1, 100);
            // Rolls below 35 choose the fist, rolls 35 to 59 the bird, and the rest the jump.
            if(amt < 35) 
              chosenFlair = 2;
            else if(amt < 60) 
              chosenFlair = 0;
            else 
              chosenFlair = 1;
            DoneFlair = true;

            if(chosenFlair == 0) {
                Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_BIRD, 0.1f);
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 200);
            }
            else if(chosenFlair == 1) {
                Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_JUMP, 0.25f);
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 250);
            }
            else {
                Client.AnimationPlayer.BlendClip(Animations.Names.CELEB_FIST, 0.25f);
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopMoving), 400);
            }

            // Choosing a new target here means that, after the clip, the next frames run the
            // player somewhere else.
            runPosition = 
            new Vector3(PRIRATIXMath.RandomFloat(-2, 2), 0, 
            PRIRATIXMath.RandomFloat(-2, 2));
            if(Client.IsGoalie) {
              runPosition = Position;
            }
        }
        private void StopMoving() {
            CNS.DesiredMovement = Vector3.Zero;
        }

        public override void Update() {
            if(CNS.IsFreeToMove()) {
              float dist = Brain.MoveTo(runPosition);

              // Update calls Flair again on every frame where this holds, so a new clip is rolled
              // each time.
              if(dist < 6) {
                Flair();
              }
            }
        }
    }
}
