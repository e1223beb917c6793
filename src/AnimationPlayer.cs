/*
 * Blends skeletal poses from a current clip, an outgoing clip being crossfaded out, and an
 * optional upper-body override layered on top. Update scales the frame time, advances the
 * instances, and writes parent-relative bone matrices into boneTransforms, either by copying the
 * current pose or by blending it with the outgoing one; it also sums root motion.
 * UpdateWorldTransforms then composes those matrices down the skeleton, rebuilding the stick bone
 * from the hand positions, and UpdateSkinTransforms multiplies the world matrices by the inverse
 * bind pose. UpdateSkinTransforms reads worldTransforms, so it must run after
 * UpdateWorldTransforms or SetAnimation. In left-hand mode, clips are swapped through the
 * Animations.Mirror table before they start.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace PRIRATIX
{
    public class AnimationPlayer
    {
        #region Constants
        /// <summary>
        /// Sizes all three matrix arrays; BlendAnimations and UpdateWorldTransforms loop over all
        /// 28, and UpdateSkinTransforms indexes up to BindPose.Count, so the skinning data must not
        /// have more bones than this.
        /// </summary>
        public const int BONE_COUNT = 28;

        private const int NUM_BONES = 71;
        private const int ROOT_BONE = 0;
        private const int HEAD_BONE = 29;
        /// <summary>
        /// Index whose world matrix is built from a hand bone rather than only its parent when the
        /// current instance has AutoStick set.
        /// </summary>
        public const int STICK_BONE = 20;
        private const int SPINE3_BONE = 5;
        public const int NUM_EXTRA_BONES = 0;
        #endregion

        #region Fields
        public bool LeftHandMode;
        public AnimationInstance CurrentAnimationInstance;
        /// <summary>
        /// Pose being faded out during a blend; it either keeps playing its own clip or holds a
        /// frozen snapshot of a mid-blend pose.
        /// </summary>
        private AnimationInstance blendingOutAnimation;
        public AnimationInstance UpperBodyOverrideAnimation;
        public bool HasUpperBodyOverride;
        /// <summary>
        /// Parent-relative result of the current clip, the blend and the override; worldTransforms
        /// holds the same bones after composition down the hierarchy, and SkinTransforms holds them
        /// after the inverse bind pose is applied.
        /// </summary>
        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        public Matrix[] SkinTransforms;
        public SkinnedModel.SkinningData SkinningData;
        private float m_BlendDuration;
        /// <summary>
        /// Counts down from m_BlendDuration to zero; zero means no blend is running.
        /// </summary>
        private float m_BlendTimeLeft;
        public float HeadYaw;
        public float HeadPitch;
        /// <summary>
        /// Reset to false at the start of each Update; if it is true when the blend is checked, the
        /// outgoing clip is not advanced that frame.
        /// </summary>
        public bool BlockBlendingAnimUpdate;
        /// <summary>
        /// Root motion for the frame: the current instance's translation plus, while blending, the
        /// outgoing one, each scaled by its blend weight.
        /// </summary>
        public Vector3 AnimatedTranslation = Vector3.Zero;

        // this prevents animation bugs during blend (backtracks to lower position in a blend)
        private Vector3 prevRootPos = Vector3.Zero;

        // for animation taping
        private float m_TimeScalar   = 1.0f;

        // amount of time to blend the upper body override
        private float m_UpperBodyBlendTime = 0.2f;

        // if we should abruptly end the upper body animation
        private bool KillUpper = false;

        public bool IsGoalie = false;
        #endregion

        #region Properties

        public float BlendTimeLeft
        {
            get { return m_BlendTimeLeft; }
        }
        public float BlendDuration
        {
            get { return m_BlendDuration; }
        }
        public Animations.Names CurrentClipName
        {
            get { return CurrentAnimationInstance.currentClipName; }
        }


        /// <summary>
        /// Falls back to the current clip when no blend is in progress, so callers always get a
        /// valid name.
        /// </summary>
        public Animations.Names BlendingOutClipName
        {
            get
            {
                if (blendingOutAnimation == null || m_BlendTimeLeft == 0)
                    return CurrentClipName;
                return blendingOutAnimation.currentClipName;
            }
        }

        public float CurrentAnimTime
        {
            get { return CurrentAnimationInstance.currentTimeValue; }
        }
        public float BlendAnimTime
        {
            get { return blendingOutAnimation.currentTimeValue; }
        }

        // this is time clamped to [0,1] - use this time when you need the
        // time normalized to the pologyon clip
        // multiple time by clip...(THE correct way to do things)
        public float NormalizedAnimationTime
        {
            get { return CurrentAnimationInstance.NormalizedAnimationTime; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// All three instances share the note callback and skinning data, and the matrix arrays are
        /// allocated once here and reused each frame.
        /// </summary>
        public AnimationPlayer(CallBackFunction noteCallBack, SkinnedModel.SkinningData skinData)
        {
            SkinningData = skinData;

            CurrentAnimationInstance = new AnimationInstance(noteCallBack,skinData);
            blendingOutAnimation = new AnimationInstance(noteCallBack, skinData);
            UpperBodyOverrideAnimation = new AnimationInstance(noteCallBack, skinData);
            HasUpperBodyOverride = false;
            worldTransforms = new Matrix[BONE_COUNT];
            boneTransforms = new Matrix[BONE_COUNT];
            SkinTransforms = new Matrix[BONE_COUNT];
       }

        /// <summary>
        /// Skips the clip and hierarchy path: the given world matrices are copied in and skinned
        /// directly; CopyTo throws if the source has more than 28 entries.
        /// </summary>
        public void SetAnimation(Matrix[] newWorldTransforms)
        {
            newWorldTransforms.CopyTo(worldTransforms, 0);
            UpdateSkinTransforms();
        }

        public bool IsBlending()
        {
            if (m_BlendTimeLeft <= 0) return false;
            return true;
        }

        public void SetTimeScalar(float ts)
        {
            m_TimeScalar = ts;
        }

        public void StartLoopingClip(Animations.Names clipToPlay)
        {
            // Starting a clip resets any time warp set by SetTimeScalar.
            m_TimeScalar = 1.0f;
            CurrentAnimationInstance.StartClip(clipToPlay, true);
        }

        public void StartClip(Animations.Names clipToPlay)
        {
            m_TimeScalar = 1.0f;            
            CurrentAnimationInstance.StartClip(clipToPlay,false);
        }

        public bool IsLooping()
        {
            return CurrentAnimationInstance.IsLooping;
        }

        public void Freeze()
        {
            // Snapshots the current local pose into the current instance and cancels any blend;
            // because it is frozen, BlendClip will not skip a later request for the same clip.
            CurrentAnimationInstance.SetFrozen(boneTransforms);
            m_BlendTimeLeft = 0.0f;
        }

        public void BlendClip(Animations.Names clip, float blendTime)
        {
            BlendClip(clip, blendTime, false);
        }

        public void ForceClip(Animations.Names clip, float animTime,bool loop)
        {
            // The new clip is blended over 0.2 seconds and then advanced by animTime, so it starts
            // partway in. If the clip is already playing unfrozen, BlendClip returns early and the
            // running clip is advanced instead.
            BlendClip(clip, 0.2f, loop);
            CurrentAnimationInstance.Update(animTime);
        }

        public void BlendUpperBodyOverride(Animations.Names upperBodyClip, float blendTime)
        {
            // Override clips are mirrored the same way as base clips.
            if (LeftHandMode &&
                Animations.Mirror[(int)upperBodyClip] != Animations.Names.INVALID)
            {
                upperBodyClip = Animations.Mirror[(int)upperBodyClip];
            }

            // if same clip as before, don't bother blending and just return
            if (HasUpperBodyOverride &&
                UpperBodyOverrideAnimation.currentClipName == upperBodyClip)
            {
                return;
            }

            KillUpper = false;
            UpperBodyOverrideAnimation.StartClip(upperBodyClip, false);
            HasUpperBodyOverride = true;

            // Used in UpdateUpperBodyAnimation as a fraction of normalized clip time for both
            // fade-in and fade-out, not as seconds.
            m_UpperBodyBlendTime = blendTime;
        }
        public void BlendClip(Animations.Names newClip, float blendTime, bool looping)
        {
            if(LeftHandMode &&
                Animations.Mirror[(int)newClip] != Animations.Names.INVALID)
            {
                newClip = Animations.Mirror[(int)newClip];
            }


            // don't bother blending clips that are the same and are not frozen
            if (CurrentClipName == newClip &&
                CurrentAnimationInstance.IsFrozen == false )
            {
                return;
            }

            //  if we are still blending, we want to blend from our current 
            // blend level to our eventual destination not just the middle
            if (IsBlending())
            {
                // Mid-blend, the outgoing instance freezes on the pose already shown, so the new
                // blend starts from it and does not jump.
                blendingOutAnimation.SetFrozen(boneTransforms);
            }
            else
            {
                // Otherwise the outgoing instance copies the current one and keeps playing its
                // clip while it fades.
                blendingOutAnimation.Set(CurrentAnimationInstance);
            }
            m_BlendDuration = blendTime;
            // With a blend time of zero or less, IsBlending stays false and the next Update copies
            // the new clip's pose directly.
            m_BlendTimeLeft = m_BlendDuration;
            CurrentAnimationInstance.StartClip(newClip,looping);
        }

        public void SetNetworkClip(Animations.Names newClip,float time, bool looping)
        {
            m_BlendTimeLeft = 0.0f;
            CurrentAnimationInstance.StartClip(newClip,looping);
            CurrentAnimationInstance.SetTime(time);
            // Copies the pose at once, with no blend, so boneTransforms matches the network time
            // before the next Update.
            CurrentAnimationInstance.BoneTransforms.CopyTo(boneTransforms, 0);
        }

        /// <summary>
        /// Order matters: the current clip advances first, then the outgoing clip, the blend, the
        /// override and root motion.
        /// </summary>
        public void Update(float time)
        {
            // time warp, mostly for animation taping
            time = m_TimeScalar * time;

            AnimatedTranslation = Vector3.Zero;
            BlockBlendingAnimUpdate = false;

            CurrentAnimationInstance.Update(time);

            if (m_BlendTimeLeft > 0)
            {
                if (BlockBlendingAnimUpdate == false)
                {
                    blendingOutAnimation.Update(time);
                }

                // Example: a 0.3 s blend with 0.1 s frames leaves 0.2, giving a blend weight of
                // about 0.33 for the new clip. Clamping at zero makes the last frame weigh it at
                // exactly 1.
                m_BlendTimeLeft -= time;
                if (m_BlendTimeLeft < 0)
                    m_BlendTimeLeft = 0;
                
                // Still blends on the frame the timer reaches zero, so that frame shows the new
                // clip fully without a separate copy.
                BlendAnimations();

                AnimatedTranslation += blendingOutAnimation.AnimatedTranslation;
            }
            else
            {
                // With no blend, the current clip's pose is used unchanged.
                CurrentAnimationInstance.BoneTransforms.CopyTo(boneTransforms, 0);
            }


            // Runs after the base pose is written, so it overrides bones 1 to 21 of the final
            // result.
            if (HasUpperBodyOverride)
                UpdateUpperBodyAnimation(time);

            AnimatedTranslation += CurrentAnimationInstance.AnimatedTranslation;
        }

        public void KillUpperBodyAnim()
        {
            KillUpper = true;
        }
        #endregion

        #region Private Methods

        private void UpdateUpperBodyAnimation(float time)
        {
            // if time is over, stop updating upper body
            if (UpperBodyOverrideAnimation.TimeLeft <= .02f)
            {
                // The override ends once less than 0.02 of its time remains; that frame keeps the
                // base pose for those bones.
                HasUpperBodyOverride = false;
                return;
            }

            // if killing upper body, end the animation qui quick
            if (KillUpper )
                time *= 8;

            // After KillUpperBodyAnim, time was multiplied by 8 just above, so the clip runs out
            // eight times faster and passes through the fade-out ramp.
            UpperBodyOverrideAnimation.Update(time);

            // normalize the animation time (0.0 - 1.0)
            float totalT = UpperBodyOverrideAnimation.NormalizedAnimationTime;

            // Weight ramps up through the first branch while normalized time is below
            // m_UpperBodyBlendTime, mirrors that ramp near the end, and is 1 in between; with 0.2,
            // normalized times 0.2 to 0.8 use full weight.
            float lerpAmount = totalT;

            if (lerpAmount < m_UpperBodyBlendTime)
                lerpAmount = PRIRATIXMath.NormalizeFloat(lerpAmount, 0, m_UpperBodyBlendTime);
            else if (lerpAmount > 1.0f - m_UpperBodyBlendTime)
                lerpAmount = PRIRATIXMath.NormalizeFloat(1.0f - lerpAmount, 0, m_UpperBodyBlendTime);
            else
                lerpAmount = 1.0f;
            
            // don't blend root
            for (int i = 1; i <= 21; i++)
            {
                // do position blending
                Vector3 newPos = (UpperBodyOverrideAnimation.BoneTransforms[i].Translation * lerpAmount) + 
                                 (boneTransforms[i].Translation * (1.0f - lerpAmount));

                // Root bone 0 and bones above 21 keep the base pose. Bone 1 takes at most 25% of
                // the override rotation, but its position still uses the full weight. The Slerp
                // runs from override to base by 1 minus the weight, so the override's share equals
                // slerpAmount.
                float slerpAmount = lerpAmount;

                // keep spine bone a little from animation
                if (i == 1)
                    if (slerpAmount > .25f)
                        slerpAmount = 0.25f;

                // do rotational blending
                boneTransforms[i] = Matrix.CreateFromQuaternion(
                    Quaternion.Slerp(
                    Quaternion.CreateFromRotationMatrix(UpperBodyOverrideAnimation.BoneTransforms[i]),
                    Quaternion.CreateFromRotationMatrix(boneTransforms[i]), (1.0f - slerpAmount)));
 

                // assign position
                boneTransforms[i].Translation = newPos;
            }
        }

        // called in Update, moves out of blending back to normal animation
        private void BlendAnimations()
        {
            // Weight of the new clip, rising from 0 to 1 as the blend ends; m_BlendDuration is
            // positive here because this only runs while m_BlendTimeLeft is above zero, and
            // m_BlendTimeLeft started out equal to it.
            float t = 1.0f - m_BlendTimeLeft / m_BlendDuration;

            // blend translation data
            CurrentAnimationInstance.AnimatedTranslation = CurrentAnimationInstance.AnimatedTranslation * t;
            // The scaled translations overwrite each instance's AnimatedTranslation, and Update
            // then sums them.
            blendingOutAnimation.AnimatedTranslation = blendingOutAnimation.AnimatedTranslation * (1.0f - t);
            
            // Position is lerped and rotation slerped separately, so each rebuilt matrix holds
            // only rotation and translation.
            for (int i = 0; i < boneTransforms.Length; i++)
            {
                // blend position
                Vector3 newPos = (CurrentAnimationInstance.BoneTransforms[i].Translation * t) +
                                 (blendingOutAnimation.BoneTransforms[i].Translation * (1.0f - t));

                // blend rotation
                boneTransforms[i] = Matrix.CreateFromQuaternion(
                    Quaternion.Slerp(
                    Quaternion.CreateFromRotationMatrix(CurrentAnimationInstance.BoneTransforms[i]),
                    Quaternion.CreateFromRotationMatrix(blendingOutAnimation.BoneTransforms[i]), (1.0f - t)));

                // assign position
                boneTransforms[i].Translation = newPos;
            }
        }
        #endregion

        /// <summary>
        /// Each skin matrix is inverse bind pose times world, which in XNA's row-vector order takes
        /// a vertex into bone space first and then to its animated world position.
        /// </summary>
        public void UpdateSkinTransforms()
        {
            // Calculate skin transforms from the bone matricies.  Required for the graphics card to know what pixels belong
            // to which bone.
            for (int i = 0; i < SkinningData.BindPose.Count; i++)
            {
                // this is where the mesh orientation is set, as well 
                // as our scale.
                SkinTransforms[i] = SkinningData.InverseBindPose[i] * worldTransforms[i];
            }

        }

        /// <summary>
        /// Each bone's world matrix is its local matrix times its parent's world matrix, so the
        /// loop relies on every parent index being lower than its child's.
        /// </summary>
        public void UpdateWorldTransforms(Matrix rootTransform)
        {
            worldTransforms[0] = boneTransforms[0] * rootTransform;
            for (int i = 1; i < worldTransforms.Length; i++)
            {
                int parentIndex = SkinningData.SkeletonHierarchy[i];

                // The stick bone takes its parent's rotation but the hand's position, so the
                // animation's own offset does not pull the stick away from the hand.
                if (i == STICK_BONE && CurrentAnimationInstance.AutoStick)
                {
                    // store position for later
                    Matrix origTransform = worldTransforms[parentIndex];

                    // Bone 8 is used as the stick hand normally and bone 18 in left-hand mode; the
                    // other index is then the aiming hand below.
                    int stickTip = 8;
                    if (LeftHandMode)
                        stickTip = 18;

                    // store translation part origTransform is looking at the spine1 bone instead of the root
                    Matrix stickTipTransform = worldTransforms[stickTip];
                    // Keeps the parent's rotation but moves the origin to the hand.
                    origTransform.Translation = stickTipTransform.Translation;



                    // override bone translation so animation has no pull on hand position
                    // only for upper body, not lower (1)
                    boneTransforms[i].Translation = Vector3.Zero;
                    if (IsGoalie)
                    {
                        // Goalies get a tunable offset in place of the zeroed translation.
                        Vector3 goalieOffset = Tweaker.UpdateValue("bones", "GoalieStick", Vector3.Zero, 0.01f);

                        boneTransforms[i].Translation = goalieOffset;
                    }

                    // calculate the bone transform as normal
                    worldTransforms[i] = boneTransforms[i] * origTransform;

                    Vector3 translationPart = worldTransforms[i].Translation;
                    worldTransforms[i].Translation = translationPart;


                    // Points the stick from the holding hand toward the other hand, replacing the
                    // matrix computed above.
                    if (CurrentAnimationInstance.AutoStick || (IsBlending() && blendingOutAnimation.AutoStick))
                    {
                        // point stick at target
                        // store position for later
                        Matrix origT = worldTransforms[18];
                        if (LeftHandMode)
                            origT = worldTransforms[8];

                        // calc direction towards target
                        Vector3 target = origT.Translation - stickTipTransform.Translation;

                        // SafeNormalize is used because the two hands can coincide and give a zero
                        // vector.
                        target = PRIRATIXMath.SafeNormalize(target);

                        // try to sync orientation with hand
                        Vector3 up = Vector3.Up;
                        // Switches the up hint to Right when the target is more vertical than
                        // horizontal, keeping the cross product away from parallel vectors.
                        if ((Math.Abs(target.Y) > Math.Abs(target.X)))
                            up = Vector3.Right;

                        Vector3 right = -Vector3.Cross(target, up);

                        // Built with right as the forward argument and the hand position as
                        // origin; the translation is then set again explicitly.
                        Matrix newMatrix = Matrix.CreateWorld(stickTipTransform.Translation, right, up);
                        newMatrix.Translation = stickTipTransform.Translation;


                        worldTransforms[i] = newMatrix;
                    }

                }
                else
                {
                    worldTransforms[i] = boneTransforms[i] * worldTransforms[parentIndex];
                }
            }
        }

        public Matrix[] GetBoneTransforms()
        {
            // Returns the internal array, not a copy, so writes by callers change the player's
            // state.
            return boneTransforms;
        }

        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }
    }
}
