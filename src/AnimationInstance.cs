/*
 * Plays one skeletal animation clip for a character into a fixed array of 28 bone matrices.
 * StartClip resets to the bind pose and picks looping. Each Update then advances time, fires the
 * clip notes it has passed through the constructor's callback, and applies keyframes in order up
 * to the new time. Ground-controller keyframes are not stored as bone matrices; they become root
 * motion in AnimatedTranslation. SetFrozen holds a supplied pose, Set copies another instance's
 * playback, and SetTime jumps to a given time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using SkinnedModel;

namespace PRIRATIX
{
    public class AnimationInstance
    {
        /// <summary>
        /// Bone index marking root-motion keyframes; such keyframes never index boneTransforms.
        /// </summary>
        private const int GROUND_CONTROLLER_BONE = -1;

        #region Public fields/properties

        public Animations.Names currentClipName = Animations.Names.NUM_ANIMATIONS;
        public AnimationClip currentClipValue;
        public float currentTimeValue;
        /// <summary>
        /// Index of the next keyframe to apply. Keyframes are consumed in order, and this moves
        /// back to 0 only on a loop, StartClip or SetTime.
        /// </summary>
        public int currentKeyframe;
        

        #endregion

        #region Private fields / properties

        private SkinningData skinningData;

        private Vector3 m_LastTranslation = Vector3.Zero;
        private Vector3 m_BaseTranslation = Vector3.Zero;

        private bool m_Frozen = false;
        #endregion

        #region Public functions

        public bool IsFrozen 
        { 
            get 
            { 
                return m_Frozen; 
            } 
        }

        /// <summary>
        /// Root motion gained during the last Update or SetTime only, since both zero it before
        /// applying keyframes.
        /// </summary>
        public Vector3 AnimatedTranslation = Vector3.Zero;
        public Vector3 CombatMovement = Vector3.Zero;
        public int Damage = 1;

        private Matrix[] boneTransforms;
        public Matrix[] BoneTransforms
        {
            get { return boneTransforms; }
        }
       
        public bool IsLooping;
        public bool HasAnimatedBallPosition;
        public bool FreeToMove;
        public bool IsFallingAnim;
        public bool IsRunningAnim;
        public bool BallReceive;
        public bool AutoStick = false;

        /// <summary>
        /// Fraction of the clip played: 0.5 s into a 2 s clip gives 0.25. Needs a started clip.
        /// </summary>
        public float NormalizedAnimationTime
        {
            get
            {
                return currentTimeValue / currentClipValue.Duration;
            }
        }

        public AnimationInstance(CallBackFunction noteCallBack, SkinningData skinData)
        {
            // The pose array is fixed at 28 matrices, so bind poses and copied poses must fit in
            // it.
            boneTransforms = new Matrix[AnimationPlayer.BONE_COUNT];
            skinningData = skinData;
            m_NoteCallback = noteCallBack;
        }

        /// <summary>
        /// Holds the given pose. Update stops advancing until StartClip or Set clears the flag.
        /// </summary>
        public void SetFrozen(Matrix[] newBoneTransforms)
        {
            newBoneTransforms.CopyTo(boneTransforms, 0);
            m_Frozen = true;
        }
        /// <summary>
        /// Copies playback state and the pose from src but keeps this instance's skinning data and
        /// note callback, and always unfreezes.
        /// </summary>
        public void Set(AnimationInstance src)
        {
            m_Frozen = false;
            FreeToMove = src.FreeToMove;
            IsFallingAnim = src.IsFallingAnim;
            IsRunningAnim = src.IsRunningAnim;
            BallReceive = src.BallReceive;

            currentClipValue = src.currentClipValue;
            currentKeyframe = src.currentKeyframe;
            currentTimeValue = src.currentTimeValue;
            currentClipName = src.currentClipName;

            m_LastTranslation = src.m_LastTranslation;
            AnimatedTranslation = src.AnimatedTranslation;
            CombatMovement = src.CombatMovement;
            IsLooping = src.IsLooping;
            m_CurrentNoteIndex = src.m_CurrentNoteIndex;
            Damage = src.Damage;
            AutoStick = src.AutoStick;

            src.BoneTransforms.CopyTo(boneTransforms, 0);
            HasAnimatedBallPosition = src.HasAnimatedBallPosition;


        }


        /// <summary>
        /// Fires every note earlier than time, starting again from the first note. It then replays
        /// keyframes from the first up to time onto the current pose. Throws unless time is in [0,
        /// Duration).
        /// </summary>
        public void SetTime(float time)
        {
            currentKeyframe = 0;
            currentTimeValue = time;
            if (time < 0.0f || time >= currentClipValue.Duration)
                throw new ArgumentOutOfRangeException("time");

            currentTimeValue = time;

            // Set before notes fire, so during the callback it refers to this instance.
            CallingInstance = this;

            m_CurrentNoteIndex = 0;

            while (currentClipValue.Notes.Count > m_CurrentNoteIndex)
            {
                if (((AnimNote)currentClipValue.Notes[m_CurrentNoteIndex]).Time >= time)
                    break;

                if (m_NoteCallback != null)
                    m_NoteCallback(currentClipValue.Notes[m_CurrentNoteIndex]);

                m_CurrentNoteIndex++;
            }


            IList<Keyframe> keyframes = currentClipValue.Keyframes;
            AnimatedTranslation = Vector3.Zero;
            while (currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[currentKeyframe];

                // Stop when we've read up to the current time position.
                if (keyframe.Time > currentTimeValue)
                    return;

                // Use this keyframe.
                if (keyframe.Bone == 0)
                {
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                }
                else if (keyframe.Bone != GROUND_CONTROLLER_BONE)
                {
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                    if (keyframe.Bone != (int)ActorPhysics.Bones.R_HAND
                        && keyframe.Bone != (int)ActorPhysics.Bones.L_HAND)
                        boneTransforms[keyframe.Bone].Translation = skinningData.BindPose[keyframe.Bone].Translation;
                }
                else
                {
                    Vector3 newTranslation = keyframe.Transform.Translation;
                    AnimatedTranslation += newTranslation - m_LastTranslation;
                    m_LastTranslation = newTranslation;
                }

                currentKeyframe++;
            }


        }
        /// <summary>
        /// Clears every per-clip flag, the root-motion state and the pose, so nothing from the
        /// previous clip carries over. Throws if the slot for name holds no clip.
        /// </summary>
        public void StartClip(Animations.Names name, bool looping)
        {
            AnimationClip clip = Animations.Clips[(int)name];
            if (clip == null)
                throw new ArgumentNullException("clip");

            currentClipName = name;

            currentClipValue = clip;
            currentTimeValue = 0.0f;
            currentKeyframe = 0;
            m_CurrentNoteIndex = 0;
            Damage = 1;

            FreeToMove = false;
            IsFallingAnim = false;
            IsRunningAnim = false;
            BallReceive = false;
            m_LastTranslation = Vector3.Zero;
            AnimatedTranslation = Vector3.Zero;
            CombatMovement = Vector3.Zero;
            HasAnimatedBallPosition = false;
            m_Frozen = false;
            AutoStick = false;
            // Initialize bone transforms to the bind pose.
            skinningData.BindPose.CopyTo(boneTransforms, 0);
            IsLooping = looping;
        }


        /// <summary>
        /// Base for root-motion deltas after a loop. If the first keyframe belongs to the ground
        /// controller, its own translation is the base, so applying that key adds zero instead of
        /// the jump from the old end back to the start.
        /// </summary>
        Vector3 GetDefaultLastTranslation()
        {
            if (currentClipValue.Keyframes[0].Bone == GROUND_CONTROLLER_BONE)
            {
                return currentClipValue.Keyframes[0].Transform.Translation;
            }
            else
            {
                return Vector3.Zero;
            }
        }

        public float TimeLeft
        {
            get
            {
                return currentClipValue.Duration - currentTimeValue;
            }
        }
        int m_CurrentNoteIndex = 0;
        CallBackFunction m_NoteCallback;

        public static AnimationInstance CallingInstance = null;
        #region Updating

        /// <summary>
        /// time is a step added to the current position, and the sum wraps by subtracting Duration:
        /// at 1.9 s in a 2 s clip, a 0.3 s step gives 2.2, then 0.2.
        /// </summary>
        public void Update(float time)
        {
            if (m_Frozen)
            {
                CombatMovement = Vector3.Zero;
                AnimatedTranslation = Vector3.Zero;
                return;
            }

            if (currentClipValue == null)
                throw new InvalidOperationException("AnimationPlayer.Update was called before StartClip");
            CallingInstance = this;
            time += currentTimeValue;

            while (time >= currentClipValue.Duration)
                time -= currentClipValue.Duration;

            if ((time < 0.0f || time >= currentClipValue.Duration))
                throw new ArgumentOutOfRangeException("time");

            // A smaller new time means the clip wrapped. A looping clip rewinds its cursor,
            // root-motion base, pose and notes, then replays up to 0.2. A non-looping clip is
            // pinned just before Duration, so each later update wraps and pins it again on the
            // last frame.
            if (time < currentTimeValue)
            {
                if (IsLooping)
                {
                    currentKeyframe = 0;
                    m_LastTranslation = GetDefaultLastTranslation();
                    skinningData.BindPose.CopyTo(boneTransforms, 0);
                    m_CurrentNoteIndex = 0;
                }
                else
                {
                    time = currentClipValue.Duration - .000001f;
                }
            }

            currentTimeValue = time;

            // Each note fires once as playback passes its time. The index keeps it from firing
            // again until a rewind.
            while (currentClipValue.Notes.Count > m_CurrentNoteIndex)
            {
                if (((AnimNote)currentClipValue.Notes[m_CurrentNoteIndex]).Time >= time)
                    break;

                if (m_NoteCallback != null)
                    m_NoteCallback(currentClipValue.Notes[m_CurrentNoteIndex]);

                m_CurrentNoteIndex++;

            }


            IList<Keyframe> keyframes = currentClipValue.Keyframes;
            AnimatedTranslation = Vector3.Zero;
            while (currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[currentKeyframe];

                // Stop when we've read up to the current time position.
                if (keyframe.Time > currentTimeValue)
                    return;

                // Use this keyframe.
                if (keyframe.Bone == 0)
                {
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                }
                else if (keyframe.Bone == GROUND_CONTROLLER_BONE)
                {
                    // Root motion is the difference between successive ground keys. Keys at Z 0, 1
                    // and 3 read from a base of 0 add 3 in one update, or 1 then 2 if split over
                    // two updates.
                    Vector3 newTranslation = keyframe.Transform.Translation;
                    AnimatedTranslation += newTranslation - m_LastTranslation;
                    m_LastTranslation = newTranslation;
                }
                else
                {
                    Matrix transform = keyframe.Transform;
                    // Other bones take the keyframe's rotation with their bind-pose translation.
                    // The two hand bones keep the keyframe's own translation.
                    if (keyframe.Bone != (int)ActorPhysics.Bones.R_HAND
                        && keyframe.Bone != (int)ActorPhysics.Bones.L_HAND)
                    {
                        transform.Translation = skinningData.BindPose[keyframe.Bone].Translation;
                    }
                    boneTransforms[keyframe.Bone] = transform;
                }

                currentKeyframe++;
            }
        }
        #endregion

        #endregion
    }
}
