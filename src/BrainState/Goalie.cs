/*
 * Drives the goalkeeper each frame. It predicts where a loose ball heading for its goal will cross
 * the goal line and moves there to save. Otherwise it shuffles across the line facing the ball,
 * and once it holds the ball it passes to a teammate.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX.BrainState
{
    class Goalie : State
    {
        public override void Update()
        {
            bool needtosave = false;
            if (!Ball.HasOwner && Ball.Velocity.Z * MyTeam.Direction < 0 &&
                (Math.Abs(Ball.Position.Z) < Math.Abs(MyTeam.GoalPosition.Z)))
            {
                // Time until the ball reaches the goal plane; e.g. goal Z -10, ball Z -4 and
                // velocity Z -3 give (-10 + 4) / -3 = 2.
                float time = (MyTeam.GoalPosition.Z - Ball.Position.Z) / Ball.Velocity.Z;
                Vector3 place = Ball.WhereLand(time);
                if (Math.Abs(place.X) < 0.66f)
                {
                    needtosave = true;

                    Brain.MoveTo(place);
                    CNS.GoalieSave(place);
                    if (CNS.IsFreeToMove())
                    {
                        CNS.DesiredFacingDirection = -Ball.Velocity;
                    }
                }
            }

            if (!needtosave)
            {
                //simply move back and forth across the goal line
                Vector3 targetpos = MyTeam.GoalPosition + MyTeam.Direction * 0.4f * Vector3.UnitZ;
                Vector3 translate = Ball.Position - MyTeam.GoalPosition;
                translate.Y = 0;
                //this is our approx. matrix-inverse
                translate = PRIRATIXMath.SafeNormalize(translate);
                // X follows the sideways share of the goal-to-ball direction: a ball 3 across and
                // 4 out gives (0.6, 0, 0.8), so X is 0.63.
                targetpos.X = translate.X * 1.05f;

                Brain.MoveTo(targetpos);
                if (CNS.IsFreeToMove())
                {
                    CNS.DesiredFacingDirection = Ball.Position - Position;
                }
            }
            if (Client.HasBall && CNS.IsFreeToMove())
            {
                if (CNS.IsFreeToMove())
                {
                    CNS.DesiredFacingDirection = -Position;
                }
                // The pass target is the first entry of Teammates.
                CNS.PassTarget = Client.Brain.Teammates[0];
                CNS.OnPassPressed();
            }
        }

        public override void OnNewBallOwner(Actor newOwner)
        {
        }

    }
}
