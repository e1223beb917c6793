/*
 * Describes one timed event inside an animation: which NoteType fires, when it fires in seconds,
 * and an untyped payload. Only the frame index passed to the constructor decides the time.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PRIRATIX
{
    public struct AnimNote
    {
        public enum NoteType
        {
            AttackStart,
            AttackEnd,

            RibbonStart,
            RibbonEnd,


            DoPass,
            DoShot,

            KillUpperBodyAnim,
            IsFallingAnim,
            IsRunningAnim,
            PlayAnim,
            FreeToMove,
            CombatMove,
            ForceHit,

            SwitchHands,
            StickSlideOffset,

            PokeCheck,
            
            BallReceive,

            AutoStick,
            ReactionAnim,
            ComboCheck,
            DeathCheck,
            DropProp,
            LaunchRightHandProjectile,
            LaunchLeftHandProjectile,
            AddJumpVelocity,
            AddJumpVelocityNoLimit,
            SnapToOpponent,
            Damage,
            Gravity,
            AutoFace,

        }

        public NoteType Type;
        public float Time;
        /// <summary>
        /// Untyped payload. Readers must cast it to whatever type goes with this note's Type.
        /// </summary>
        public object ExtraInfo;

        public AnimNote( NoteType type, int Frame, object extraInfo )
        {
            ExtraInfo = extraInfo;
            // Frames are turned into seconds at 60 per second, so frame 30 gives a Time of 0.5 and
            // frame 0 gives 0.
            Time = (float)Frame / 60f;
            Type = type;
        }
    }
}
