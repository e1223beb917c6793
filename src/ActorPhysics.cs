/*
 * Gives each player a set of collision spheres that follow the animated skeleton, and uses them
 * for ball-catch ray tests and for fighting hits between actors. Per-actor calls move the body by
 * the frame's movement plus snap velocity and gravity, and clamp it to the ground plane.
 * UpdatePrimitivePositions refreshes sphere radii and positions and clears the Colliding flags, so
 * it should run before UpdateCombat or CheckBallCollision in a frame; otherwise they test the
 * previous frame's positions. The static ResolveCollisions then pushes overlapping players apart
 * pairwise, clamps every player to the field, its rounded corners and the goal zones, and writes
 * each position back once. The scratch objects used for combat and ball tests are static and
 * shared by every actor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace PRIRATIX
{
    public class ActorPhysics
    {
        public const float PLAYER_RADIUS = 0.72f;
        private const int NUM_PHYSICS_SPHERES = 14;

        /// <summary>
        /// When false, ApplyMovement still lets upward velocity decay but stops it at zero, so the
        /// actor stops rising instead of falling back down.
        /// </summary>
        public bool HasGravity = true;

        /// <summary>
        /// InitPhysicsPrimitives fixes the index order: 0 stick, 1 chest, 2 right hand, 3 left
        /// hand, 4 head, 5 hips, 6 to 9 feet and knees, and 10 to 13 the extra goalie spheres.
        /// UpdatePrimitivePositions and TargetPrimitives address spheres by these indices.
        /// </summary>
        public List<PhysicsPrimitive> PrimitiveList = new List<PhysicsPrimitive>();
        /// <summary>
        /// Indexed by the PrimitiveGroup value; AddBonesToPrimitiveGroup fills each slot and the
        /// trail getters read it.
        /// </summary>
        PhysicsPrimitive[][] m_PrimitiveGroups;
        public enum PrimitiveGroup
        {
            R_HAND=0,
            L_HAND=1,
            HEAD=2,
            SPINE=3,
            PELVIS = 4,
            L_LEG = 5,
            R_LEG=6,
            WEAPON=7,
            TARGET=8

            ,ALL=9,
            COUNT=10
        }
        /// <summary>
        /// The spheres that UpdateCombat tests other actors' attack spheres against;
        /// InitPhysicsPrimitives sets them.
        /// </summary>
        public PhysicsPrimitive[] TargetPrimitives = new PhysicsPrimitive [2];  //with head and ch
        /// <summary>
        /// Holds each sphere's offset from its bone at the same index as the sphere in
        /// PrimitiveList; the 14 slots cover a goalie's full set.
        /// </summary>
        private Vector3[] BoneOffset = new Vector3[NUM_PHYSICS_SPHERES];

        Actor m_Client;
        public Actor Client
        {
            get { return m_Client; }
            set { m_Client = value; }
        }

        public bool CollidingWithWall;
        /// <summary>
        /// Cleared for every actor at the start of ResolveCollisions.
        /// </summary>
        public bool CollidingWithTeammate;

        public ActorPhysics( Actor client)
        {
            m_Client = client;
            InitPhysicsPrimitives();
        }

        /// <summary>
        /// Adds ht to the current vertical velocity rather than replacing it, so a jump made while
        /// already rising stacks; ApplyMovement then turns that velocity into height under gravity.
        /// </summary>
        public void Jump(float ht)
        {
            Vector3 v= Client.Velocity;
            v.Y += ht;
            Client.Velocity=v ;
        }

        /// <summary>
        /// Returns the offset that would place pos exactly 0.45 from p1, or zero when pos is
        /// farther than that. For example, with p1 at the origin and pos at (0.3,0,0), the
        /// direction (1,0,0) scaled by 0.45 gives (0.45,0,0), and subtracting pos returns
        /// (0.15,0,0). The distance includes Y.
        /// </summary>
        public Vector3 ResolvePlayerCollision(Vector3 pos, Actor p1)
        {
            Vector3 newPos = Vector3.Zero;
            Vector3 p2Pos = pos;
            Vector3 collisionVector = p2Pos - p1.Position;

            if (collisionVector.LengthSquared() > 0.45f * 0.45f)
                return Vector3.Zero;

            collisionVector = PRIRATIXMath.SafeNormalize(collisionVector);
            collisionVector *=  0.45f;

            newPos = p1.Position + collisionVector;

            newPos -= p2Pos;

            return newPos;
        }

        /// <summary>
        /// Vertical velocity is integrated here, not in movement: gravity updates velY first, and
        /// the new velY then moves the actor, so a jump's first frame already feels gravity. Only
        /// the Y component of Velocity is written back.
        /// </summary>
        public void ApplyMovement(Vector3 movement)
        {
            Matrix mat = m_Client.Matrix;
            Vector3 pos = mat.Translation;
            float velY = Client.Velocity.Y;

            // Snap velocity is applied for the remaining SnapVelTime, counted down by the frame
            // time and floored at zero, so the last partial frame still gets a full frame of
            // SnapVel.
            if (Client.CNS.SnapVelTime > 0f)
            {
                float snapTime = Client.CNS.SnapVelTime;
                movement += Client.CNS.SnapVel * MainGame.ElapsedTime;
                snapTime -= MainGame.ElapsedTime;
                snapTime = Math.Max(snapTime, 0f);
                Client.CNS.SnapVelTime = snapTime;
            }

            // An actor resting exactly on the ground with no upward speed skips gravity, so its
            // velY stays zero instead of building up and being reset by the ground clamp every
            // frame.
            if (pos.Y > GamePlay.CurrentScene.GroundPlaneHeight || velY > 0f)
            {
                velY -= CNS.Settings.GRAVITY * MainGame.ElapsedTime;
                if (!HasGravity)
                    velY = Math.Max(0f, velY);
                movement.Y += velY * MainGame.ElapsedTime;
            }

            pos += movement;
            // Landing zeroes the vertical velocity, so a later Jump starts from rest rather than
            // from the accumulated fall speed.
            if (pos.Y < GamePlay.CurrentScene.GroundPlaneHeight)
            {
                pos.Y = GamePlay.CurrentScene.GroundPlaneHeight;
                velY = 0f;
            }

            mat.Translation = pos;
            Vector3 v = m_Client.Velocity;
            v.Y = velY;
            m_Client.Velocity = v;
            m_Client.Matrix = mat;
        }

        /// <summary>
        /// Tests every active sphere of this actor against the two target spheres of every other
        /// actor, and reports at most one hit per victim per call. The first matching pair ends the
        /// search for that victim.
        /// </summary>
        public void UpdateCombat()
        {
            m_CombatCollision.Attacker = m_Client;

            m_CombatPPList.Clear();
            // Works on a copy in a static list, so the reused buffer avoids allocating each frame;
            // the list is shared by all actors.
            foreach (PhysicsPrimitive pp in m_Client.Physics.PrimitiveList)
                m_CombatPPList.Add(pp);

            bool collided;
            foreach (Actor a in ActorManager.AllActors)
            {
                
                if (a != m_Client)
                {
                    collided = false;
                    foreach (PhysicsPrimitive atkpp in m_CombatPPList)
                    {
                        if (atkpp.Active)
                        {                       
                            m_CombatCollision.AttackerPrimitive = atkpp;

                            PhysicsPrimitive[] vicpps = a.Physics.TargetPrimitives;
                            foreach (PhysicsPrimitive vicpp in vicpps)
                            {
                                // Only victim target spheres whose Active flag is false are
                                // tested.
                                if (!vicpp.Active)
                                    if (atkpp.CheckCollided(vicpp))
                                    {
                                        m_CombatCollision.Victim = a;
                                        m_CombatCollision.VictimPrimitive = vicpp;
                                        m_CombatCollision.Report();

                                        collided = true;
                                        break;
                                    }
                            }
                            // The inner break only leaves the victim-sphere loop; this check also
                            // leaves the attacker-sphere loop, so the next actor is examined.
                            if (collided)
                                break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Carries one attacker-victim hit to the two actors' handlers. A single static instance is
        /// reused, so its fields are valid only during the Report call.
        /// </summary>
        public class CombatCollision
        {
            public Entity Attacker;
            public Actor  Victim;

            public PhysicsPrimitive AttackerPrimitive;
            public PhysicsPrimitive VictimPrimitive;

            /// <summary>
            /// Flags both spheres as colliding until UpdatePrimitivePositions clears them. It then
            /// notifies the attacker first, only if the attacker is an Actor, and the victim
            /// second.
            /// </summary>
            public void Report()
            {
              
                AttackerPrimitive.Colliding = true;
                VictimPrimitive.Colliding = true;

                if (Attacker is Actor)
                {
                    ((Actor)Attacker).CNS.OnCombatAttackConnect(this);                    
                }

                Victim.CNS.OnHitByCombat(this);
            }
        }

        /// <summary>
        /// Both scratch objects are static, so UpdateCombat must not be run by two actors at once.
        /// </summary>
        static CombatCollision m_CombatCollision = new CombatCollision();
       static List<PhysicsPrimitive> m_CombatPPList = new List<PhysicsPrimitive>(30);

        /// <summary>
        /// Sets the radii that depend on the current state, then places each sphere at its bone's
        /// world translation moved along the bone's right, up and backward axes by BoneOffset. It
        /// also saves the previous position and clears Colliding.
        /// </summary>
        public void UpdatePrimitivePositions()
        {
           Matrix[] absTrot;
           // While receiving the ball or catching, the stick sphere grows from 0.15 to 0.5 and
           // sits closer to its bone, at 0.7 instead of 1.05, which makes catches easier to
           // register.
           if (Client.AnimationPlayer.CurrentAnimationInstance.BallReceive || Client.CNS.IsCatching)
           {
               PrimitiveList[0].Radius = 0.5f;
               BoneOffset[0].X=0.7f;
           }
           else
           {
               PrimitiveList[0].Radius = 0.15f;
               BoneOffset[0].X = 1.05f;
           }
           // A goalie gets a wider chest sphere and larger hand spheres. Field players' hand
           // spheres grow from 0.1 to 0.18 only in fight mode.
           if (Client.IsGoalie)
            {
                PrimitiveList[1].Radius = 0.4f;   //body
                PrimitiveList[2].Radius = 0.16f;//hands
                PrimitiveList[3].Radius = 0.16f;
            }
           else
            {
                PrimitiveList[1].Radius =0.26f;   //body
                float rad2 = 0.1f;
                if (MatchState.FightMode)
                    rad2 = 0.18f;
                PrimitiveList[2].Radius = rad2;  //hands
                PrimitiveList[3].Radius = rad2;
            }
            absTrot = Client.CNS.AnimationPlayer.GetWorldTransforms();
            for (int i = 0; i < PrimitiveList.Count; i++)
            {
                Matrix absTrMat = absTrot[PrimitiveList[i].BoneIndex];

                // The previous position is saved before the move so that trail and sweep users can
                // read the frame's movement.
                PrimitiveList[i].PreviousPosition = PrimitiveList[i].Position;

                {
                    Vector3 pos= absTrMat.Translation + 
                        absTrMat.Right * BoneOffset[i].X +
                        absTrMat.Up * BoneOffset[i].Y+
                        absTrMat.Backward * BoneOffset[i].Z;

                    // Keeps each sphere's center at least half its radius above Y=0. For example,
                    // the enlarged 0.5 stick sphere never dips below 0.25.
                    pos.Y = MathHelper.Max(pos.Y,PrimitiveList[i].Radius /2);

                    PrimitiveList[i].Position = pos;
                }
                PrimitiveList[i].Colliding = false;
            }

        }
        public void DebugDraw()
        {
            foreach (PhysicsPrimitive pprim in PrimitiveList)
                pprim.DebugDraw();
        }
        /// <summary>
        /// Returns the first sphere of the group, or null for WEAPON.
        /// </summary>
        public PhysicsPrimitive GetTopTrailPrimitive(PrimitiveGroup pg)
        {
            if (pg == PrimitiveGroup.WEAPON) return null;
            return m_PrimitiveGroups[(int)pg][0];
        }
        /// <summary>
        /// Returns the last sphere of the group, or null for WEAPON. For a one-sphere group this is
        /// the same sphere as the top.
        /// </summary>
        public PhysicsPrimitive GetBottomTrailPrimitive(PrimitiveGroup pg)
        {
            if (pg == PrimitiveGroup.WEAPON) return null;
            return m_PrimitiveGroups[(int)pg][m_PrimitiveGroups[(int)pg].Length - 1];
        }

        public enum Bones
        {
            ROOT = 0,
            HIPS = 1,
            CHEST = 2,

            HEAD = 21,
            R_HAND = 14,
            L_HAND = 6,

            R_FOOT = 24,
            L_FOOT = 27,
            R_KNEE = 23, L_KNEE = 26, R_SHOULDER = 12, L_SHOULDER = 4,
            STICK=20

        }

        /// <summary>
        /// Initializes the physics spheres for the client actor.  Does not include the equipped weapon.
        /// </summary>
        public void InitPhysicsPrimitives()
        {           
            // The call order sets each sphere's index in PrimitiveList. The stick sphere's offset
            // and radius here match the non-catching values that UpdatePrimitivePositions
            // reapplies.
            AddPrimitive(new Vector3(1.05f, 0f, 0f), 0.15f, Bones.STICK);

            AddPrimitive(new Vector3(0, 0, 0), 0.26f, Bones.CHEST);
            AddPrimitive(new Vector3(0.15f, 0, 0), 0.15f, Bones.R_HAND);
            AddPrimitive(new Vector3(0.15f, 0, 0), 0.15f, Bones.L_HAND);           
            AddPrimitive(new Vector3(0, 0, 0), 0.18f, Bones.HEAD);

            AddPrimitive(new Vector3(0, 0, 0), 0.26f, Bones.HIPS);
            AddPrimitive(new Vector3(0, 0, 0), 0.14f, Bones.R_FOOT);
            AddPrimitive(new Vector3(0, 0, 0), 0.14f, Bones.L_FOOT);
            AddPrimitive(new Vector3(0, 0, 0), 0.14f, Bones.R_KNEE);
            AddPrimitive(new Vector3(0, 0, 0), 0.14f, Bones.L_KNEE);
            // IsGoalie is read only at construction, so a goalie keeps 14 spheres and a field
            // player keeps 10 even if the role changes later.
            if (Client.IsGoalie)
            {
                AddPrimitive(new Vector3(0.21f, 0.0f, 0), 0.14f, Bones.R_KNEE);
                AddPrimitive(new Vector3(0.21f, 0.0f, 0), 0.14f, Bones.L_KNEE);
                AddPrimitive(new Vector3(0.21f, 0.0f, 0), 0.14f, Bones.R_SHOULDER);
                AddPrimitive(new Vector3(0.21f, 0.0f, 0), 0.14f, Bones.L_SHOULDER);
            }

            // The head (index 4) and chest (index 1) are the targets that UpdateCombat hits.
            TargetPrimitives[0]= PrimitiveList[4];
            TargetPrimitives[1] = PrimitiveList[1];

        }


        /// <summary>
        /// Collects every sphere whose Bone matches one of the given bones, in the order the bones
        /// are given, so a bone listed twice adds its spheres twice. Each argument is cast to Bones
        /// in the foreach, so an argument of any other type throws InvalidCastException.
        /// </summary>
        void AddBonesToPrimitiveGroup(PrimitiveGroup pg, params object[] bones)
        {
            int pgint = (int)pg;
            List<PhysicsPrimitive> list = new List<PhysicsPrimitive>();

            int j;
            foreach (Bones bone in bones)
                for (j = 0; j < PrimitiveList.Count; j++)
                {
                    if (PrimitiveList[j].Bone == bone)
                        list.Add(PrimitiveList[j]);
                }


            m_PrimitiveGroups[pgint] = new PhysicsPrimitive[list.Count];

            for (j= 0; j < list.Count; j++)
                m_PrimitiveGroups[pgint][j] = list[j];
        }
        /// <summary>
        /// BoneOffset is written at the index the new sphere will take, which keeps the two arrays
        /// aligned; more than 14 calls would overrun BoneOffset.
        /// </summary>
        private void AddPrimitive(Vector3 offset, float Radius, Bones boneIndex)
        {
            BoneOffset[PrimitiveList.Count] = offset;
            PrimitiveList.Add( new PhysicsPrimitive(Vector3.Zero,Radius,boneIndex));
        }

        /// <summary>
        /// Matches on the bone value, so every sphere on that bone turns on. On a goalie this
        /// includes the extra knee and shoulder spheres.
        /// </summary>
        public void ActivatePrimitive(Bones bone)
        {
            foreach (PhysicsPrimitive pp in PrimitiveList)
                if (pp.Bone == bone)
                    pp.Active=true;
        }

        /// <summary>
        /// Resets the actor to its neutral physics state: no auto-facing, gravity on, and every
        /// sphere inactive.
        /// </summary>
        public void ActivateDefaultPrimitives()
        {
            Client.CNS.AutoFace = false;
            HasGravity = true;
            DeactivateAllPrimitives();
        }

        public void DeactivateAllPrimitives()
        {
            foreach (PhysicsPrimitive pp in PrimitiveList)
                    pp.Active=false;
        }

        /// <summary>
        /// Despite its name, this indexes PrimitiveList directly, so pg is a sphere index in the
        /// order set by InitPhysicsPrimitives.
        /// </summary>
        public void ActivatePrimitiveGroup(int pg)
        {            
            PrimitiveList[pg].Active=true;
        }

        public void DeActivatePrimitiveGroup(int pg)
        {            
                PrimitiveList[pg].Active = false;
        }

        public void ActivateAllPrimitives()
        {
            foreach ( PhysicsPrimitive pp in PrimitiveList)
                pp.Active=true;
        }

        public void DeActivatePrimitive(Bones bone)
        {
            foreach (PhysicsPrimitive pp in PrimitiveList)
                if (pp.Bone == bone)
                    pp.Active=false;
        }

        /// <summary>
        /// Casts a ray from P0 toward P1 and returns the nearest sphere it hits within the
        /// segment's length. It returns null when the client cannot take the ball or nothing is
        /// hit.
        /// </summary>
        public Collision CheckBallCollision(Vector3 P0, Vector3 P1)
        {
            if (!Client.CanGetBall()) return null;

            // Starts at 10000, so any hit closer than that can become the nearest.
            float shortest = 10000;
            Vector3 ballVec = P1 - P0;
            float testDist = ballVec.LengthSquared();
            ballVec.Normalize();

            bool pCollided=false;

            Collision collisions = m_Collision;
     
            BoundingSphere pSphere = m_CollisionBoundingSphere;
            Ray peelRay = m_CollideRay;
            PhysicsPrimitive pp;

            for (int i = 0; i < PrimitiveList.Count; i++)
            {
                pp = PrimitiveList[i];
                Vector3 pos = pp.Position;
                pSphere.Center = pos;
                pSphere.Radius = pp.Radius;
                peelRay.Direction = ballVec;
                peelRay.Position = P0;
                float? intersection = pSphere.Intersects(peelRay);
                // The hit distance is squared to compare it with the squared segment length. For
                // example, with P0 (0,1,0), P1 (2,1,0) and a sphere of radius 0.5 at (1,1,0), the
                // hit distance is 0.5 and 0.25 < 4, so the sphere is accepted with the hit point
                // at (0.5,1,0).
                if (intersection != null && intersection*intersection < testDist && intersection < shortest)
                {
                    shortest = (float)intersection;
                    collisions.primitive = pp;
                    collisions.normal = pos;
                    pCollided = true;
                }
            }

            if (pCollided)
            {
                collisions.distance = shortest;
                collisions.hitPoint = P0 + ballVec * shortest;
                // The normal is stored as the sphere center until here and then becomes the
                // direction from the center to the hit point; in the example above that gives
                // (-1,0,0). A hit at the center itself falls back to Vector3.Right.
                collisions.normal = collisions.hitPoint - collisions.normal;
                if (collisions.normal.LengthSquared() < 1e-8f)
                    collisions.normal = Vector3.Right;
                else collisions.normal.Normalize();
                // Returns the shared static Collision, which the next call by any actor
                // overwrites; callers must copy any fields they keep.
                return collisions;
            }
            else return null;
        }


        static Collision m_Collision = new Collision();
        static BoundingSphere m_CollisionBoundingSphere = new BoundingSphere(Vector3.Zero, 0f);
        static Ray m_CollideRay = new Ray();

        /// <summary>
        /// Position scratch for ResolveCollisions, with one slot per actor, so at most 12 actors
        /// fit.
        /// </summary>
        static Vector3[] playerPos = new Vector3[12];

        /// <summary>
        /// Pushes pairs of players apart in a single pass over the working copies, so later pairs
        /// see positions that earlier pairs already moved and some overlap can remain. The field,
        /// corner and goal constraints are applied afterwards, so they win over the separation.
        /// </summary>
        public static void ResolveCollisions()
        {
            float playerRadiusScaled = Tweaker.UpdateValue("physics", "collideRadius", 0.34f);
            // In fight mode the collide radius grows by 1.5 unless either fighter is grappling,
            // which keeps fighters apart except while they grapple.
            if (MatchState.FightMode && !MatchState.Fighter1.CNS.GrappleMode && MatchState.Fighter1.CNS.PlayingAnim!=Animations.Names.FIGHT_GRAPPLE_ATK && MatchState.Fighter2.CNS.PlayingAnim!=Animations.Names.FIGHT_GRAPPLE_ATK && MatchState.Fighter2.CNS.PlayingAnim != Animations.Names.FIGHT_GRAPPLE_BREAK_ATK && MatchState.Fighter1.CNS.PlayingAnim != Animations.Names.FIGHT_GRAPPLE_BREAK_ATK)
                playerRadiusScaled *= 1.5f;
            Actor[] actors = ActorManager.AllActors;
            int num=actors.Length;

            // player vs player collisions
            for (int j = 0; j <num ; j++)
            {
                playerPos[j] = actors[j].Position;
                actors[j].Physics.CollidingWithTeammate=false ;
            }
        
            Vector3 positionDelta = Vector3.Zero;
            float dist = 1;
            bool test;
            int i1, i2;
            // Push players away from each other 
            for (i1= 0; i1 < num - 1; i1++)
            {
                for (i2 = i1 + 1; i2 < num; i2++)
                {     
                    if (!actors [i1].CNS.IgnorePlayerCollisions &&
                        !actors[i2].CNS.IgnorePlayerCollisions)
                    {
                        positionDelta.X = playerPos[i1].X - playerPos[i2].X;
                        positionDelta.Z = playerPos[i1].Z - playerPos[i2].Z;
                        // Players overlap when their distance is under twice the radius. With the
                        // default 0.34, players 0.5 apart are 0.18 too close.
                        if (positionDelta.LengthSquared() < playerRadiusScaled * playerRadiusScaled * 2 * 2)
                        {
                            test=false;
                            if (!test)
                            {
                                dist = positionDelta.Length();
                                if (float.IsNaN (dist))
                                    dist = 0;
                                // Players on almost the same spot have no usable direction, so the
                                // first player's backward axis is used instead.
                                if (dist < 0.01f)
                                {
                                    positionDelta = actors[i1].Matrix.Backward;
                                }
                                positionDelta = PRIRATIXMath.SafeNormalize(positionDelta);
                                // The push equals the overlap, 2r minus the distance; in the
                                // example above it is 0.18.
                                positionDelta *= playerRadiusScaled * 2 - dist;

                                // The push is normally split evenly between the two players, 0.09
                                // each in the example. If a player has the ball, that player takes
                                // the whole push and the other does not move; when both have the
                                // ball, the second player moves.
                                float f = 0.5f;
                                if (actors[i1].HasBall)
                                    f = 1.0f;
                                if (actors[i2].HasBall)
                                    f = 0.0f;

                                playerPos[i1] += positionDelta * f;
                                playerPos[i2] -= positionDelta * (1.0f - f);

                                {
                                    // Both players are told about every overlap, on each call, for
                                    // as long as the overlap lasts.
                                    actors[i1].CNS.OnHitByPlayer(actors[i2]);
                                    actors[i2].CNS.OnHitByPlayer(actors[i1]);
                                }
                            }
                        }
                    }
                }
            }
            // The field rectangle is clamped inward by the radius, so a player's edge and not its
            // center touches the boundary.
            Vector3 minFieldConstraint = new Vector3(-13.25f, 0, -30f);
            Vector3 maxFieldConstraint = new Vector3(13.25f, 0f, 30f);
            Vector3 goalPos;
            int i;
            Vector3 center;
            float rad, back, fwd;
            for (i= 0; i < actors.Length; i++)
            {
                // Constrain players to the playing field.
                playerPos[i].X = MathHelper.Clamp(playerPos[i].X, minFieldConstraint.X + playerRadiusScaled, maxFieldConstraint.X - playerRadiusScaled);
                playerPos[i].Z = MathHelper.Clamp(playerPos[i].Z, minFieldConstraint.Z + playerRadiusScaled, maxFieldConstraint.Z - playerRadiusScaled);
                // Corners are rounded with radius 7: beyond |X| 6.25 and |Z| 23, a player is kept
                // within 7 minus r of the corner's center. For example, with r 0.34, a player at
                // (13,0,29.5) is 9.37 from (6.25,0,23) and is pulled back to 6.66 along that line.
                if (Math.Abs(playerPos[i].X)>maxFieldConstraint.X -Field.CORNER_RADIUS &&Math.Abs( playerPos[i].Z)> maxFieldConstraint.Z - Field.CORNER_RADIUS)
                {
                    //Cockpits:
                    center= new Vector3((maxFieldConstraint.X - Field.CORNER_RADIUS) * Math.Sign(playerPos[i].X), 0, (maxFieldConstraint.Z - Field.CORNER_RADIUS) * Math.Sign(playerPos[i].Z));

                    positionDelta = playerPos[i] - center;
                    rad = Field.CORNER_RADIUS-playerRadiusScaled;                  
                    if (positionDelta.LengthSquared() >rad*rad )
                    {
                        positionDelta =PRIRATIXMath.SafeNormalize( positionDelta);
                        positionDelta *= rad;
                        playerPos[i] = center + positionDelta;
                    }
              }

                // Keep players away from the goal

                back = Field.POS_GOAL_Z;
                fwd = 26.32f;
                // The goal-box bounds depend on which end the player is in: Z 25.1 to 26.32 at the
                // positive end and -26.2 to -24.98 at the negative end.
                if (playerPos[i].Z < 0)
                {
                    back = -26.2f;
                    fwd = Field.NEG_GOAL_Z;
                }

                // When the team Direction and the player's Z have opposite signs, a square box is
                // used; otherwise a circle is used.
                if ((actors[i].MyTeam.Direction * playerPos[i].Z) < 0)
                {
                    back -= 0.2f;
                    fwd += 0.2f;
                    // After widening by 0.2, the box spans 1.62 in Z, matching 2 × 0.81 in X, so
                    // scaling the larger component of the direction to 0.81 lands the player on
                    // the box's edge. The factor 1.02 then pushes the player just outside it.
                    if (playerPos[i].Z > back && playerPos[i].Z < fwd && playerPos[i].X > -0.81f && playerPos[i].X < 0.81f)
                    {
                        center =new Vector3 (0,0,(back + fwd)/2f );
                        positionDelta = playerPos[i] - center;
                        positionDelta = PRIRATIXMath.SafeNormalize(positionDelta);

                        if (Math.Abs(positionDelta.X) > Math.Abs(positionDelta.Z))
                            positionDelta *= 0.81f / Math.Abs (positionDelta.X);
                        else
                            positionDelta *= 0.81f / Math.Abs(positionDelta.Z);

                        playerPos[i] = center + positionDelta * (1.02f);
                    }
                }
                else
                {
                    goalPos = new Vector3(0, 0, (back + fwd)/2f);

                    // Players within 3.3 of the goal center (25.71 or -25.59) are pushed out to
                    // 3.32.
                    if ((playerPos[i] - goalPos).LengthSquared() < 3.3f * 3.3f)
                    {
                        positionDelta = playerPos[i] - goalPos;
                        
                        positionDelta = PRIRATIXMath.SafeNormalize(positionDelta);

                        // The push is skipped for players already beyond the goal-line limits of
                        // -26.98 and 27.1. If the push itself carries a player past a limit, the
                        // player is moved back along the same direction to reach that Z, times
                        // 1.02.
                        if (!(playerPos[i].Z < -26.98f) && !(playerPos[i].Z > 27.1f))
                        {
                            playerPos[i] = goalPos + positionDelta * (3.32f);
                            if (playerPos[i].Z < -26.98f && positionDelta.Z!=0)
                                playerPos[i] = goalPos + positionDelta * (-26.98f - goalPos.Z) / positionDelta.Z * 1.02f ;

                            if (playerPos[i].Z > 27.1f && positionDelta.Z != 0 )
                                playerPos[i] = goalPos + positionDelta * (27.1f - goalPos.Z )/ positionDelta.Z * 1.02f ;
                        }
                    }
                }
                // Move the player into the appropriate place in the actor collection
                actors[i].Position = playerPos[i];
            }
            
        }
    }
}
