/*
 * Runs a defending AI player on each update. It can chase a loose ball after a bounce when it is
 * the nearest skater, stay on an earlier mark or ball handler while that is still urgent, or take
 * up a spot set by its role (defender, wing or center). Most reasoning happens in a team-relative
 * frame: world X is multiplied by the team's Direction and world Z by its negation, so Side and
 * Depth bounds mean the same for both teams. The MoveTo overloads turn those coordinates back into
 * world ones. The area helpers mark the most dangerous opponent inside a rectangle, or stand at
 * its centre when it is empty. MarkBallHandler stands between the ball and the own net. When the
 * own team gains the ball, the brain switches to the Offense state.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace PRIRATIX.BrainState
{
    class Defense2 : State
    {
        //This is how close The AI has to be to marked man in order to start winning.
        static float minDistEasy = 2f;

        /*Sides*/
        // ANY, MY, OTHER, MY_WING, OTHER_WING, MY, LEFT_WING, RIGHT_WING, MIDDLE, MIDDLE_LANE
        /*Depths*/
        // ANY, FRONT, BACK, DEEP, MIDFIEL

        Actor m_PrevBallHandler;
        /// <summary>
        /// The opponent set by the last MarkMan call. Update keeps following him while his brain is
        /// in Offense with ChasePass set, and clears him when it falls back to the formation.
        /// </summary>
        Actor m_PreviousMark;

        /// <summary>
        /// Set by OnBallBounce when this player should go for the loose ball. Update clears it once
        /// anyone owns the ball.
        /// </summary>
        bool ChaseBall;

        public Defense2()
        {
        }

        #region Custom

        void MoveTo(Side side, Depth depth)
        {
            // Side.middle and Depth.middle are team-relative. Multiplying by Direction and by
            // -Direction turns them into world X and Z for Brain.MoveTo.
            Brain.MoveTo(side.middle * Client.MyTeam.Direction, depth.middle * -Client.MyTeam.Direction);
        }
        void MoveTo(Side side, float relativeZ)
        {
            // Does the same conversion as above for a raw team-relative depth, such as the wing's
            // -5 used when a goalie holds the ball.
            relativeZ *= -Client.MyTeam.Direction;
            Brain.MoveTo(side.middle * Client.MyTeam.Direction, relativeZ);
        }
        void MoveTo(float X, float relativeZ)
        {
            relativeZ *= -Client.MyTeam.Direction;
            X *= Client.MyTeam.Direction;
            Brain.MoveTo(X, relativeZ);
        }
        bool BallIn( Side side, Depth depth )
        {
            // Moves the ball into the team-relative frame with the same multiplications MoveTo
            // uses, so Side and Depth bounds can be compared directly. The bounds are inclusive: a
            // ball lying exactly on a min or max counts as inside.
            float ballX = Ball.Position.X * Client.MyTeam.Direction;
            float ballZ = Ball.Position.Z * -Client.MyTeam.Direction;

            if( (side.min > ballX) || (side.max < ballX) || (depth.min > ballZ) || (depth.max < ballZ) )
            {
                //Not In Area
                return false;
            }
            return true;
        }
        void CoverArea( Side side, float minZ, float maxZ )
        {
            CoverArea( side.min, side.max, minZ, maxZ );
        }
        void CoverArea( Side side, Depth depth )
        {
            CoverArea( side.min, side.max, depth.min, depth.max );
        }

        void MarkMan( Actor opponent )
        {
            //Don't Mark! He Has The Ball

            if( opponent.HasBall )
            {
                // A ball carrier is handled by MarkBallHandler, which positions against the ball
                // and the net instead of against the man.
                MarkBallHandler();
                return;
            }
            
            // Leads the opponent by 0.2 times his velocity.
            Vector3 markPos = opponent.Position + opponent.Velocity * 0.2f;

            //Are We Behind The Net??
            if( (opponent.Position.Z * Client.MyTeam.Direction < -18) &&
                (Math.Abs( opponent.Position.X ) < 7) )
            {
                // When the opponent is within 7 of centre in X and below -18 on Z times Direction,
                // the marker stands 1 unit on his far side from the goal. Anywhere else it stands
                // 2 units on the goal side of him.
                markPos -= PRIRATIXMath.SafeNormalize( Client.MyTeam.GoalPosition - opponent.Position ) * 1f;
            }
            else
            {
                markPos += PRIRATIXMath.SafeNormalize( Client.MyTeam.GoalPosition - opponent.Position ) * 2f;
            }

            // Y is zeroed so the target stays on the floor plane.
            markPos.Y = 0;

            float dist = Brain.MoveTo( markPos );

            //Hack
            if( (dist < 2.25) && (Client.Physics.CollidingWithTeammate) )
            {
                // If MoveTo reports less than 2.25 while this player is pushing into a teammate,
                // it targets its own position instead.
                Brain.MoveTo( Position );
            }


            // Stored so Update can keep shadowing this opponent if he goes off to chase a pass.
            m_PreviousMark = opponent;
        }

        void CoverArea( float minX, float maxX, float minZ, float maxZ )
        {
            // With nobody in the rectangle the player stands at its centre. The centre is
            // team-relative, so it goes through the converting MoveTo.
            Actor opponent = OpponentIn( minX, maxX, minZ, maxZ );
            if( opponent == null )
            {
                MoveTo(((minX + maxX)*0.5f), ((minZ + maxZ) * 0.5f));
                return;
            }

            MarkMan( opponent );
        }

        Actor OpponentIn( float minX, float maxX, float minZ, float maxZ )
        {
            float x;
            float z;
            Actor bestAttacker = null;
            // Scores start at 10000, so an opponent scoring 10000 or more is never chosen.
            float bestAttackerDist = 10000;


            foreach( Actor p in Client.OtherTeam.Players )
            {
                x = p.Position.X * Client.MyTeam.Direction;
                z = p.Position.Z * -Client.MyTeam.Direction;
                if( (minX <= x) && (maxX >= x) && (minZ <= z) && (maxZ >= z) )
                {
                    float dist;


                    // The lowest score wins. A carrier with a free lane to goal scores 0. Everyone
                    // else scores by squared distance from the team-relative point (0, 30): for
                    // example x = 3, z = 26 gives 9 + 16 = 25. The comparison is strict, so on a
                    // tie the first opponent found is kept.
                    if( p.HasBall && p.Brain.HasFreeLaneToGoal )
                    {
                        dist = 0;
                    }
                    else
                    {
                        dist = ((x) * (x)) + 
                            ((z - 30) * (z - 30));
                    }

                    if( dist < bestAttackerDist )
                    {
                        bestAttackerDist = dist;
                        bestAttacker = p;
                    }
                }
            }

            return bestAttacker;
        }

        Actor OpponentIn( Side side, Depth depth )
        {
            return OpponentIn( side.min, side.max, depth.min, depth.max );
        }

        #endregion

        #region Overrides

        public override void Reset()
        {
            // Clears the chase flag and the remembered handler before the base state resets.
            ChaseBall = false;

            m_PrevBallHandler = null;

            base.Reset();
        }

        public override void OnBallBounce()
        {
            //See if We're The Best Chasor
            float myDist = PRIRATIXMath.LengthSq2D( Ball.Position - Position );
            // Within 3 units horizontally (9 squared), the player chases at once without comparing
            // with anyone.
            if( myDist < 9 )
            {
                ChaseBall = true;
                return;
            }

            // Any non-goalie teammate strictly closer to the ball leaves the chase to him. Equal
            // distances do not, so two players can both chase.
            foreach( Actor teammate in Brain.Teammates )
            {
                if( !teammate.IsGoalie )
                {
                    if( PRIRATIXMath.LengthSq2D( teammate.Position - Ball.Position ) < myDist )
                    {
                        return;
                    }
                }
            }


            ChaseBall = true;
        }

        public override void OnNewBallOwner( Actor newOwner )
        {
            // Only a new owner from this team switches the brain to Offense. A null owner or an
            // opposing owner keeps it defending.
            if( (newOwner != null) && (newOwner.MyTeam == MyTeam) )
            {
                Brain.SetState( typeof( Offense ) );
            }
        }


        public override void Update()
        {
            // Areas are built on the first Update; a null OTHER_SIDE means they do not exist yet.
            if( OTHER_SIDE == null )
            {
                InitAreas();
            }

            if( ChaseBall )
            {
                // The chase only lasts while the ball is loose. Once someone owns it, the flag
                // drops and normal defending runs in the same Update.
                if( !Ball.HasOwner )
                {
                    Brain.MoveTo( Ball.Position );
                    return;
                }
                else ChaseBall = false;
            }

            // If the last mark is chasing a pass, stay on him. He is also stored as the previous
            // handler so the FRONT check below picks him up once he has the ball.
            if( (m_PreviousMark != null) && (m_PreviousMark.Brain.State is Offense) && ((m_PreviousMark.Brain.State as Offense).ChasePass))
            {
                m_PrevBallHandler = m_PreviousMark;
                MarkMan( m_PreviousMark );
                return;
            }

            // Stays with the previous handler while the ball is in FRONT and he still has it, as
            // long as his lane to goal is open or this player is the one blocking it.
            if( BallIn( ANY_SIDE, FRONT )
                && (m_PrevBallHandler != null) && (m_PrevBallHandler.HasBall) )
            {
                if( m_PrevBallHandler.Brain.HasFreeLaneToGoal ||
                    m_PrevBallHandler.Brain.FreeLaneBlockedBy == Client )
                {
                    MarkBallHandler();
                    return;
                }
            }

            // Otherwise both memories are dropped and the role formation decides.
            m_PreviousMark = null;
            m_PrevBallHandler = null;

            Formation212();

            // After positioning, if the ball is owned and within 1.5 units horizontally (2.25
            // squared), the player checks. It pokes when RandomInt(0, 100) is below 50 and body
            // checks otherwise.
            if( Ball.HasOwner && PRIRATIXMath.LengthSq2D( Position - Ball.Position ) < 2.25f )
            {
                if( PRIRATIXMath.RandomInt( 0, 100 ) < 50 )
                {
                    CNS.OnPokeCheckPressed();
                    return;
                }
                CNS.OnBodyCheckPressed();
            }
        }

        #endregion

        private void Formation212()
        {
            // ballZ and z are the ball's depth and this player's depth in the team-relative frame.
            float ballZ = Ball.Position.Z * -Client.MyTeam.Direction;
            float z = Position.Z * -Client.MyTeam.Direction;
            bool opponentHasBall = false;
            bool attackerHasFreeLane = false;

            if( (Ball.Owner != null) && (Ball.Owner.Brain.HasFreeLaneToGoal) )
            {
                attackerHasFreeLane = true;
            }

            // opponentHasBall is set only when the ball owner is a goalie. The team is not
            // checked. The wing and center branches use it for the case of a ball behind the net.
            if( Ball.Owner != null &&
                Ball.Owner.IsGoalie )
            {
                opponentHasBall = true;
            }

            /*Defender*/
            if( Client.Role == ActorRole.DefenderL || Client.Role == ActorRole.DefenderR )
            {
                // Defenders test the cases in order and act on the first one that holds. The order
                // is: breakaway; ball in the middle lane deeper than 20 and within one unit past
                // the goal's depth; ball deep on the far wing; and so on, down to covering their
                // own side deep.
                if( Ball.Owner != null && Ball.Owner.Brain.HasBreakAway )
                {
                    MarkBallHandler();
                }
                else if( BallIn( MIDDLE_LANE, DEEP ) && ballZ > 20 &&
                    ballZ < Math.Abs( MyTeam.GoalPosition.Z ) + 1 )
                {

                    // In dangerous area
                    MarkBallHandler();
                    return;
                }
                else if( BallIn( OTHER_WING, DEEP ) )
                {
                    CoverArea( MIDDLE_LANE, DEEP );
                }
                else if( BallIn( MIDDLE_LANE, DEEP ) && attackerHasFreeLane )
                {
                    MarkBallHandler();
                }
                else if( BallIn( MY_SIDE, DEEP ) )
                {
                    MarkBallHandler();
                }
                else if( BallIn( ANY_SIDE, FRONT )
                    && (OpponentIn( MY_SIDE, DEEP ) != null) )
                {
                    CoverArea( MY_SIDE, DEEP );
                }
                else if( BallIn( OTHER_SIDE, FRONT ) && ballZ < Math.Abs( MyTeam.GoalPosition.Z ) + 1 )
                {
                    CoverArea( MIDDLE_LANE, DEEP );
                }
                else
                {
                    CoverArea( MY_SIDE, DEEP );
                }
            }

            /* Wings */
            // MY_WING - MY_WING middle lane
            // OTHER_WING - OTHER_WING middle lane
            else if( Client.Role == ActorRole.WingL || Client.Role == ActorRole.WingR )
            {
                if( ballZ < 20 )
                {
                    if( attackerHasFreeLane )
                    {
                        BallIn( MIDDLE_LANE, FRONT );
                    }
                }
                // A wing goes at the handler when the ball is short of depth 20 and on that wing's
                // side.
                if( ballZ < 20 && BallIn( MY_WING, ANY_DEPTH ) )
                {
                    MarkBallHandler();
                    return;
                }
                else if( BallIn( MY_SIDE, BACK ) &&
                    !opponentHasBall )
                {
                    // Front of Net
                    MarkBallHandler();
                    return;
                }
                else if( ballZ > 15 )
                {
                    // With the ball deeper than 15 (and not caught by the cases above), the wing
                    // covers depth 10 to 20 on its own side.
                    CoverArea( MY_SIDE, 10, 20 );
                }
                else if( ballZ + 4 > z )
                {
                    // When the wing is less than 4 units deeper than the ball, it covers a band 4
                    // to 10 past the ball. For example, ballZ 5 and z 7 give 9 > 7, so the band is
                    // 9 to 15.
                    CoverArea( MY_SIDE, ballZ + 4, ballZ + 10 );
                }
                else if( opponentHasBall )
                {
                    //Opponent Has Ball behind Net.
                    MoveTo( MY_SIDE, -5 );
                }
                else
                {
                    // Otherwise the wing covers from the ball's depth to 10 past it.
                    CoverArea( MY_SIDE, ballZ, ballZ + 10 );
                }
            }

            /* Center */
            // MIDDLE_LANE - 212 MIDFIELD empty
            else if( Client.Role == ActorRole.Center )
            {
                // The center marks the handler only when the ball is in the middle lane FRONT and
                // no goalie holds it.
                if( !opponentHasBall && BallIn( MIDDLE_LANE, FRONT ) )
                {
                    // Front of Net
                    MarkBallHandler();
                    return;
                }
                else if( ballZ < -5 )
                {
                    // With the ball at a depth below -5, the center covers the middle-lane
                    // midfield area.
                    CoverArea( MIDDLE_LANE, MIDFIELD );
                }
                else if( ballZ + 4 > 20 )
                {
                    // ballZ + 4 > 20 means ballZ is above 16; the center then holds depth 15 to
                    // 25.
                    CoverArea( MIDDLE_LANE, 15, 25 );
                }
                else if( ballZ + 4 > z )
                {
                    CoverArea( MIDDLE_LANE, ballZ + 4, ballZ + 10 );
                }
                else if( opponentHasBall )
                {
                    // When a goalie holds the ball, the center returns to the midfield middle.
                    MoveTo( MIDDLE_LANE, MIDFIELD );
                }
                else
                {
                    CoverArea( MIDDLE_LANE, (ballZ + 5), ballZ + 10 );
                }
            }
        }

        /// <summary>
        /// Puts this player on the line from the ball to its own net. The gap (minDist) starts at
        /// 1.5 times the distance to the ball. Zone rules, difficulty offsets and clamps then
        /// replace it before the target point is built.
        /// </summary>
        private void MarkBallHandler()
        {

            Actor handler = Ball.Owner;

            //Do Something If No Owner
            if( handler == null )
            {
                // With a loose ball at height 1 to 3 moving slower than 1.5 horizontally (2.25
                // squared), the player holds position; otherwise it runs at the ball.
                if( Ball.Position.Y > 1f && Ball.Position.Y < 3f &&
                    PRIRATIXMath.LengthSq2D( Ball.Velocity ) < 2.25f )
                {
                    Brain.MoveTo( Position );
                    return;
                }
                else
                {
                    Brain.MoveTo( Ball.Position );
                    return;
                }
            }

            //If He Doesn't Have A Free Lane, Tell Him There're 2 Of Us Around
            if( !handler.Brain.HasFreeLaneToGoal )
            {
                // Every call in which the handler lacks a free lane adds one to his NumDefenders.
                handler.Brain.NumDefenders++;
            }


            Vector3 goalDir = Client.MyTeam.GoalPosition - Ball.Position;
            float distToNet = goalDir.Length();
            goalDir = PRIRATIXMath.SafeNormalize( goalDir );

            Vector3 ballDir = Position - Ball.Position;
            float distToBall = ballDir.Length();
            float minDist = distToBall * 1.5f;
            ballDir = PRIRATIXMath.SafeNormalize( ballDir );

            // Time since the handler got the ball, divided by 1000 and clamped to 0 to 10. Each
            // unit takes 0.5 off the behind-net and wing gaps, so a value of 6 turns the
            // behind-net gap of 4 into 1.
            float timeBonus = MathHelper.Clamp( (MainGame.GameTimeStamp - handler.GotBallTimeStamp) / 1000f, 0, 10 );

            // Don't let him walk around behind net.
            if( BallIn( ANY_SIDE, BACK ) )
            {
                minDist = 4 - timeBonus / 2;
            }
            else if( BallIn( LEFT_WING, ANY_DEPTH ) ||
                BallIn( RIGHT_WING, ANY_DEPTH ) )
            {
                minDist = 3 - timeBonus / 2;
            }
            else if( BallIn( ANY_SIDE, DEEP ) || Vector3.Dot( ballDir, goalDir ) > 0.7f )
            {
                // In the deep zone, or when the ball-to-player direction is within about 46
                // degrees of ball-to-goal (dot above 0.7), the player is already goal-side and
                // uses a tight gap of 0.6.
                minDist = 0.6f;
            }

            if (Client.IsEasyAI && !BallIn( MIDDLE_LANE, DEEP ))
            {
                // Easy AI adds minDistEasy (2) everywhere except when the ball is deep in the
                // middle lane.
                minDist += minDistEasy;
            }

            // The cosine between ball-to-player and the ball's velocity; near 1 means the ball is
            // travelling straight at this player.
            float lookingAtBall = Vector3.Dot( ballDir, PRIRATIXMath.SafeNormalize( Ball.Velocity ) );
            float ballTakenMin = 0;

            m_PrevBallHandler = handler;

            //Do Not Block View
            if( ((distToBall < 3f) && (lookingAtBall > 0.8f) ||
                (lookingAtBall > 0.999f)) && ( minDist < 4f ) )
            {
                // The player stops and faces along handler-to-player when minDist is under 4 and
                // either the dot is above 0.8 within 3 units, or above 0.999 at any range.
                CNS.DesiredFacingDirection = Position - handler.Position;
                CNS.DesiredMovement = Vector3.Zero;
                return;
            }

            // The floor is 0.3 for hard AI and 0.6 otherwise. The ceiling of distToNet - 6 keeps
            // the target, ball + goalDir * minDist, at least 6 units from the net.
            minDist = MathHelper.Clamp( minDist, Client.IsHardAI ? 0.3f : 0.6f, distToNet - 6 );

            if( !BallIn( ANY_SIDE, DEEP ) )
            {
                // Outside DEEP, if the ball is nearer the net than this player is, the player
                // first heads for the net, offset toward the handler's side.
                if( distToNet * distToNet < (Position - Client.MyTeam.GoalPosition).LengthSquared() )
                {
                    // Outsmart Him
                    Vector3 goalToCover = Client.MyTeam.GoalPosition;

                    // goalToCover.X follows the handler's X, shifted 2 units toward the middle,
                    // and is kept at least 2 off centre. Handler X -5 with player X -1 gives -3.
                    // Handler X -1 with player X 0 gives 1, then min(1, -2) = -2. A handler at
                    // exactly X 0 leaves the goal's X unchanged.
                    if( handler.Position.X < 0 )
                    {
                        if( handler.Position.X < Position.X )
                        {
                            // He's On Other Side; Get On My Side
                            goalToCover.X = handler.Position.X + 2;
                        }

                        goalToCover.X = MathHelper.Min( goalToCover.X, -2 );
                    }
                    else if( handler.Position.X > 0 )
                    {
                        if( handler.Position.X > Position.X )
                        {
                            goalToCover.X = handler.Position.X - 2;
                        }
                        goalToCover.X = MathHelper.Max( goalToCover.X, 2 );
                    }
                    Brain.MoveTo( goalToCover );
                    return;
                }
            }

            Vector3 handlerPos = Vector3.Zero;

            // Projects this player's position onto the line from the ball to the own goal.
            PRIRATIXMath.ProjectPointOnLine( Position, Ball.Position, Client.MyTeam.GoalPosition, out handlerPos );

            // More than √3 (about 1.73) off that line, the gap becomes that offset plus 1, clamped
            // again with a fixed floor of 0.6.
            if( (Position - handlerPos).LengthSquared() > 3 )
            {
                ballTakenMin = 0;
                minDist = (Position - handlerPos).Length() + 1f;
                minDist = MathHelper.Clamp( minDist, 0.6f, distToNet - 6 );
            }

            // With the ball past the goal's depth in absolute Z, the gap is at least 2.
            if( (Math.Abs( Ball.Position.Z ) > Math.Abs( MyTeam.GoalPosition.Z )) && (minDist < 2f) )
            {
                minDist = 2f;
            }

            // Blends the projected point and the point minDist from the ball toward the net by
            // ballTakenMin. With ballTakenMin at 0 as set above, the target is the latter.
            handlerPos = handlerPos * ballTakenMin + ((Ball.Position + goalDir * minDist) * (1f - ballTakenMin));

            float result = Brain.MoveTo( handlerPos );

            //Hack
            if( (result < 2.25) && (Client.Physics.CollidingWithTeammate) )
            {
                // Same teammate-collision hold as in MarkMan.
                Brain.MoveTo( Position );
            }

            // aggressionDelay is compared with the time since the handler got the ball, in
            // GameTimeStamp units. Normal AI far from the net gets 500 * 0.5 + 200 = 450. Within
            // 13 it gets 200 * 0.5 = 100, and at exactly 13 it gets 500 * 0.5 = 250. Easy AI gets
            // 3000, or 500 within 13. Hard AI gets 0.
            float aggressionDelay = Client.IsEasyAI    ? 3000 : 500;

            //We want to react faster if these two are in true
            if( distToNet < 13f )
            {
                aggressionDelay = Client.IsEasyAI ? 500 : 200;
            }

            //Compensate Different Aggression Levels as adding these two waits makes values short.
            if( !Client.IsEasyAI )
            {
                float difficultyBalance = 0.5f;
                aggressionDelay *= difficultyBalance;

                if( distToNet > 13f )
                {
                    aggressionDelay += 200;
                }
            }

            if( Client.IsHardAI )
            {
                aggressionDelay = 0;
            }


            if( handler.GotBallTimeStamp + aggressionDelay < MainGame.GameTimeStamp )
            {
                Vector3 ballDest = Ball.Position +
                    (Ball.Velocity * 0.4f) - Position - (Client.Velocity * 0.4f);

                ballDest.Y = 0;

                //Let's Slow Down The Ball When It's Moving Away From The CPU.
                if( Client.IsHardAI )
                {
                    if( Ball.Velocity.LengthSquared() > 4f && Vector3.Dot( Ball.Velocity, handler.CNS.DesiredMovement ) < 0.5f )
                    {
                        ballDest -= Ball.Velocity * 0.4f;
                    }

                    ballDest.Y = 0f;
                }
             
                float timeToPoke = ((Client.Velocity.Length() * (0.1f + 0.08f)) * 0.5f) + (Client.IsEasyAI ? 0.65f : 1.1f);
            }
        }

    }
}
