/*
 * Builds a static table of skinned animation clips indexed by the Names enum, together with a
 * table that maps a clip to its mirrored counterpart. Init has to run before Clips or Mirror are
 * read. It resets Mirror and then calls LoadClip for each clip, usually followed by MirrorClip.
 * LoadClip fetches a clip, turns a flat argument list of flags and note entries into a time-sorted
 * note list, and rewrites keyframe translations. MirrorClip clones an already loaded clip, swaps
 * left and right bones and attack sides, re-solves every bone transform, and stores the copy under
 * the destination name, so it must run after LoadClip for its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SkinnedModel;
using PRIRATIX.Debug;

namespace PRIRATIX
{
    public class Animations
    {
        /// <summary>
        /// Each value below NUM_ANIMATIONS is an index into the clip and mirror arrays;
        /// NUM_ANIMATIONS sizes those arrays, and INVALID lies outside them and serves only as a
        /// marker.
        /// </summary>
        public enum Names
        {
            SWITCH_HANDS,
            SWITCH_HANDS_MIRROR,
            RUN,
            RUN_MIRROR,
            CRADLE_RUN,
            CRADLE_RUN_MIRROR,
            IDLE_WITH_BALL,
            IDLE_WITH_BALL_MIRROR,
            PASS_OVERHAND,
            PASS_OVERHAND_MIRROR,
            SHOT_SIDEARM,
            SHOT_SIDEARM_MIRROR,
            SHOT_DIVE,
            SHOT_DIVE_MIRROR,
            SPIN,
            SPIN_MIRROR,
            CATCH_HIGH,
            CATCH_HIGH_MIRROR,
            PICK_UP_BALL,
            PICK_UP_BALL_MIRROR,
            BODY_CHECK,
            BODY_CHECK_MIRROR,
            POKE_CHECK,
            POKE_CHECK_MIRROR,
            FALL_BACK,
            FALL_BACK_MIRROR,
            FALL_FRONT,
            FALL_FRONT_MIRROR,
            FALL_LEFT,
            FALL_LEFT_MIRROR,
            FALL_RIGHT,
            FALL_RIGHT_MIRROR,
            STAND_UP_FRONT,
            STAND_UP_FRONT_MIRROR,
            STAND_UP_BACK,
            STAND_UP_BACK_MIRROR,
            FACEOFF_IDLE,
            GOALIE_IDLE,
            GOALIE_KNEES,
            GOALIE_HIGH_LEFT,
            GOALIE_HIGH_RIGHT,
            GOALIE_STEP_LEFT,
            GOALIE_STEP_RIGHT,
            CELEB_BIRD,
            CELEB_BIRD_MIRROR,
            CELEB_JUMP,
            CELEB_JUMP_MIRROR,
            CELEB_FIST,
            BENCH_SIT,
            FAN_IDLE_SIT,  // fans
            FAN_IDLE_SIT2,
            FAN_CHEER_1,
            FAN_CHEER_2,
            FIGHT_IDLE,
            FIGHT_JUMP_FRONT,
            FIGHT_JUMP_BACK,
            FIGHT_PUNCH,
            FIGHT_PUNCH_2,
            FIGHT_PUNCH_REACT,
            FIGHT_GRAPPLE_ATK,
            FIGHT_GRAPPLE_VIC,
            FIGHT_GRAPPLE_IDLE_ATK,
            FIGHT_GRAPPLE_IDLE_VIC,
            FIGHT_GRAPPLE_PUNCH_ATK,
            FIGHT_GRAPPLE_PUNCH_VIC,
            FIGHT_GRAPPLE_BREAK_ATK,
            FIGHT_GRAPPLE_BREAK_VIC,
            FIGHT_FALL,
            FIGHT_BLOCK,
            FIGHT_WALK_LEFT,
            FIGHT_WALK_RIGHT,
            HIT_REACT_HIGH_HEAVY,
            HIT_REACT_HIGH_RIGHT,
            HIT_REACT_HIGH_LEFT,
            NUM_ANIMATIONS,
            INVALID,
        }

        public enum Notes
        {
            R_FIST,
            L_FIST,
        }

        /// <summary>
        /// A slot stays null unless LoadClip finds the asset or MirrorClip writes a copy into it.
        /// </summary>
        private static SkinnedModel.AnimationClip[] m_Clips = new SkinnedModel.AnimationClip[(int)Animations.Names.NUM_ANIMATIONS];
        public static SkinnedModel.AnimationClip[] Clips
        {
            get { return Animations.m_Clips; }
        }

        public const int Count = (int)Names.NUM_ANIMATIONS; // so i don't have to include this file everywhere

        /// <summary>
        /// Indexed by a source name and holding its mirrored name, or INVALID. Before Init runs,
        /// every entry is the default enum value SWITCH_HANDS. MirrorClip fills only the source
        /// entry, so the lookup works one way: Mirror[RUN] is RUN_MIRROR, but Mirror[RUN_MIRROR]
        /// stays INVALID.
        /// </summary>
        public static Names[] Mirror = new Names[(int)Names.NUM_ANIMATIONS]; // map of mirrored animations

        /// <summary>
        /// These flags are mixed into LoadClip's params list and are told apart from note types by
        /// their runtime type, so they can appear anywhere in the list.
        /// </summary>
        private enum Flags
        {
            NoMovementX,
            NoMovementZ,
            IsReactionAnim,
            Flip180,
        }

        /// <summary>
        /// Reads ActorManager.SkinningData and ActorManager.BoneNameMap through LoadClip and
        /// MirrorClip, so both must be ready first. In each call, a NoteType is followed by its
        /// user data and an integer frame; for AttackStart an optional second integer gives the end
        /// frame.
        /// </summary>
        public static void Init()
        {
            // Init the mirror data to INVALID
            for (int i = 0; i < Mirror.Length; ++i)
            {
                // Resetting to INVALID is what lets names that are never mirrored report no mirror
                // instead of the default value SWITCH_HANDS.
                Mirror[i] = Names.INVALID;
            }

            // This call yields four notes: FreeToMove at -1, StickSlideOffset -0.65 at 0,
            // SwitchHands at 15, and StickSlideOffset 0.0 at 20. Frame -1 sorts ahead of frame 0.
            LoadClip(Names.SWITCH_HANDS, "Switch_R_to_L", AnimNote.NoteType.FreeToMove, true, -1, 
                AnimNote.NoteType.SwitchHands, null, 15, AnimNote.NoteType.StickSlideOffset, -0.65f, 0, AnimNote.NoteType.StickSlideOffset, 0.0f, 20);
            MirrorClip(Names.SWITCH_HANDS, Names.SWITCH_HANDS_MIRROR);

            LoadClip(Names.RUN, "Run", AnimNote.NoteType.IsRunningAnim, true, -1, AnimNote.NoteType.FreeToMove, true, -1);
            MirrorClip(Names.RUN, Names.RUN_MIRROR);

            LoadClip(Names.CRADLE_RUN, "cradleSprint", AnimNote.NoteType.IsRunningAnim, true, -1, AnimNote.NoteType.FreeToMove, true, -1);
            MirrorClip(Names.CRADLE_RUN, Names.CRADLE_RUN_MIRROR);

            LoadClip(Names.IDLE_WITH_BALL, "Offense_With_Ball", Animations.Flags.Flip180, AnimNote.NoteType.FreeToMove, true, -1);
            MirrorClip(Names.IDLE_WITH_BALL, Names.IDLE_WITH_BALL_MIRROR);

            LoadClip(Names.PASS_OVERHAND, "Pass_Overhand", Animations.Flags.Flip180, AnimNote.NoteType.DoPass, null, 32);
            MirrorClip(Names.PASS_OVERHAND, Names.PASS_OVERHAND_MIRROR);

            LoadClip(Names.SHOT_SIDEARM, "Shot_still_sidearm", Animations.Flags.Flip180, 
                AnimNote.NoteType.KillUpperBodyAnim, null, 0, 
                AnimNote.NoteType.DoShot, null, 13,
                AnimNote.NoteType.FreeToMove, true, 50);
            MirrorClip(Names.SHOT_SIDEARM, Names.SHOT_SIDEARM_MIRROR);

            LoadClip(Names.SHOT_DIVE, "diveShot", Animations.Flags.Flip180,
                AnimNote.NoteType.KillUpperBodyAnim, null, 0,
                AnimNote.NoteType.DoShot, null, 30,
                AnimNote.NoteType.SnapToOpponent, null, 3);
            MirrorClip(Names.SHOT_DIVE, Names.SHOT_DIVE_MIRROR);
            // The mirrored copy stays in Clips under SHOT_DIVE_MIRROR, but clearing the entry
            // means a Mirror lookup from SHOT_DIVE no longer finds it.
            Mirror[(int)Names.SHOT_DIVE] = Names.INVALID;

            LoadClip(Names.SPIN, "spin", Animations.Flags.Flip180, 
                AnimNote.NoteType.SwitchHands, null, 76,
                AnimNote.NoteType.FreeToMove, true, 86);
            MirrorClip(Names.SPIN, Names.SPIN_MIRROR);

            LoadClip(Names.CATCH_HIGH, "Catch_High", Animations.Flags.Flip180, 
                AnimNote.NoteType.BallReceive, true, 5, AnimNote.NoteType.FreeToMove, true, 25);
            MirrorClip(Names.CATCH_HIGH, Names.CATCH_HIGH_MIRROR);

            LoadClip(Names.PICK_UP_BALL, "Groundball_Pickup_03", Animations.Flags.Flip180, 
                AnimNote.NoteType.BallReceive, true, 25, AnimNote.NoteType.BallReceive, false, 26, AnimNote.NoteType.FreeToMove, true, 25);
            MirrorClip(Names.PICK_UP_BALL, Names.PICK_UP_BALL_MIRROR);

            LoadClip(Names.BODY_CHECK, "Body_Check", Animations.Flags.Flip180, 
                AnimNote.NoteType.SnapToOpponent, null, 20, AnimNote.NoteType.FreeToMove, true, 40);
            MirrorClip(Names.BODY_CHECK, Names.BODY_CHECK_MIRROR);

            // Five PokeCheck notes at frames 20 to 40, with FreeToMove also at 40. List.Sort is
            // not stable, so the order of notes that share a frame is not guaranteed.
            LoadClip(Names.POKE_CHECK, "pokeCheck", Animations.Flags.Flip180, Animations.Flags.NoMovementZ,
                AnimNote.NoteType.PokeCheck, null, 20, AnimNote.NoteType.PokeCheck, null, 25, AnimNote.NoteType.PokeCheck, null, 30, AnimNote.NoteType.PokeCheck, null, 35,
                AnimNote.NoteType.PokeCheck, null, 40,
                AnimNote.NoteType.FreeToMove, true, 40);
            MirrorClip(Names.POKE_CHECK, Names.POKE_CHECK_MIRROR);

            // The PlayAnim user data is a Names value, here STAND_UP_BACK at frame 50. The
            // trailing Flip180 still applies because LoadClip scans the whole list.
            LoadClip(Names.FALL_BACK, "fallBack", AnimNote.NoteType.IsFallingAnim, true, -1,
                AnimNote.NoteType.KillUpperBodyAnim, null, 0, AnimNote.NoteType.PlayAnim, Names.STAND_UP_BACK, 50, Animations.Flags.Flip180);
            MirrorClip(Names.FALL_BACK, Names.FALL_BACK_MIRROR);

            LoadClip(Names.FALL_FRONT, "fallFront", AnimNote.NoteType.IsFallingAnim, true, -1,
                AnimNote.NoteType.KillUpperBodyAnim, null, 0, AnimNote.NoteType.PlayAnim, Names.STAND_UP_FRONT, 45, Animations.Flags.Flip180);
            MirrorClip(Names.FALL_FRONT, Names.FALL_FRONT_MIRROR);

            LoadClip(Names.FALL_LEFT, "fallLeft", AnimNote.NoteType.IsFallingAnim, true, -1,
                AnimNote.NoteType.KillUpperBodyAnim, null, 0, Animations.Flags.Flip180);
            MirrorClip(Names.FALL_LEFT, Names.FALL_LEFT_MIRROR);

            LoadClip(Names.FALL_RIGHT, "fallRight", AnimNote.NoteType.IsFallingAnim, true, -1,
                AnimNote.NoteType.KillUpperBodyAnim, null, 0, Animations.Flags.Flip180);
            MirrorClip(Names.FALL_RIGHT, Names.FALL_RIGHT_MIRROR);

            LoadClip(Names.STAND_UP_FRONT, "getupFront", Animations.Flags.Flip180);
            MirrorClip(Names.STAND_UP_FRONT, Names.STAND_UP_FRONT_MIRROR);

            LoadClip(Names.STAND_UP_BACK, "getupBack", Animations.Flags.Flip180);
            MirrorClip(Names.STAND_UP_BACK, Names.STAND_UP_BACK_MIRROR);

            // With no extra arguments the clip gets an empty note list, but its keyframe
            // translations are still replaced with bind-pose values.
            LoadClip(Names.FACEOFF_IDLE, "faceoff");
            
            LoadClip(Names.GOALIE_IDLE, "goalieIdle", AnimNote.NoteType.FreeToMove, true, 0);
            LoadClip(Names.GOALIE_STEP_LEFT, "goalieLeftSmallstep", Animations.Flags.NoMovementX, AnimNote.NoteType.FreeToMove, true, 0);
            LoadClip(Names.GOALIE_STEP_RIGHT, "goalieRighttSmallstep", Animations.Flags.NoMovementX, AnimNote.NoteType.FreeToMove, true, 0);
            LoadClip(Names.GOALIE_KNEES, "goalieKnees");
            LoadClip(Names.GOALIE_HIGH_LEFT, "goalieLeftStep");
            LoadClip(Names.GOALIE_HIGH_RIGHT, "goalieRightStep");

            LoadClip(Names.CELEB_BIRD, "celebBird");
            MirrorClip(Names.CELEB_BIRD, Names.CELEB_BIRD_MIRROR);
            LoadClip(Names.CELEB_JUMP, "celebJump");
            MirrorClip(Names.CELEB_JUMP, Names.CELEB_JUMP_MIRROR);
            LoadClip(Names.CELEB_FIST, "fistPump");

            LoadClip(Names.BENCH_SIT, "benchSit");

            LoadClip(Names.FAN_IDLE_SIT, "idleSit", Animations.Flags.Flip180);
            LoadClip(Names.FAN_IDLE_SIT2, "seatClap", Animations.Flags.Flip180);
            LoadClip(Names.FAN_CHEER_1, "standCheer", Animations.Flags.Flip180);
            LoadClip(Names.FAN_CHEER_2, "standCheer2", Animations.Flags.Flip180);

            LoadClip(Names.FIGHT_IDLE, "fightIdle", AnimNote.NoteType.FreeToMove, true, -1);
            // AttackStart with user data 2 and frames 13 and 25 becomes AttackStart at 13 plus
            // AttackEnd at 25, both carrying 2. The mirror copy FIGHT_PUNCH_2 gets 3 on both
            // notes.
            LoadClip(Names.FIGHT_PUNCH, "fightPunch", AnimNote.NoteType.AttackStart, 2, 13, 25);
            MirrorClip(Names.FIGHT_PUNCH, Names.FIGHT_PUNCH_2);
            LoadClip(Names.FIGHT_PUNCH_REACT, "fightHitReaction");
            // CombatMove user data is a Vector3, set to (0,0,1.75) at frame 3 and back to zero at
            // 23. The two AttackStart entries, sides 2 and 3, each expand to a start at 10 and an
            // end at 26.
            LoadClip(Names.FIGHT_GRAPPLE_ATK, "fightGrapple_ATK",
                AnimNote.NoteType.CombatMove, new Vector3(0.0f, 0.0f, 1.75f), 3,
                AnimNote.NoteType.CombatMove, Vector3.Zero, 23,
                AnimNote.NoteType.AttackStart, 2, 10, 26,
                AnimNote.NoteType.AttackStart, 3, 10, 26,
                Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_GRAPPLE_VIC, "fightGrapple_VIC", Animations.Flags.NoMovementZ, Animations.Flags.Flip180);
            LoadClip(Names.FIGHT_GRAPPLE_IDLE_ATK, "fightGrappleIdleAtk", AnimNote.NoteType.FreeToMove, true, -1, Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_GRAPPLE_IDLE_VIC, "fightGrappleIdleVic", AnimNote.NoteType.FreeToMove, true, -1, Animations.Flags.NoMovementZ, Animations.Flags.Flip180);
            LoadClip(Names.FIGHT_GRAPPLE_PUNCH_ATK, "fightGrapplePunchAtk", AnimNote.NoteType.FreeToMove, true, 37, AnimNote.NoteType.ForceHit, null, 37, Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_GRAPPLE_PUNCH_VIC, "fightGrapplePunchVic", AnimNote.NoteType.FreeToMove, true, 38, Animations.Flags.Flip180, Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_GRAPPLE_BREAK_ATK, "fightGrappleBreakAtk", Animations.Flags.Flip180, Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_GRAPPLE_BREAK_VIC, "fightGrappleBreakVic", 
                AnimNote.NoteType.CombatMove, new Vector3(0.0f, 0.0f, -2.75f), 16,
                AnimNote.NoteType.CombatMove, Vector3.Zero, 30,
                Animations.Flags.NoMovementZ);
            LoadClip(Names.FIGHT_FALL, "fightFall");
            LoadClip(Names.FIGHT_BLOCK, "fightBlock", AnimNote.NoteType.FreeToMove, true, 49);
            // Same frame entries pair a FreeToMove false/true window at frames 4 to 28 with a
            // CombatMove offset over that window. Each triple consumes exactly three arguments,
            // because only AttackStart looks ahead for a fourth.
            LoadClip(Names.FIGHT_JUMP_FRONT, "fightStepFront", Animations.Flags.NoMovementZ, AnimNote.NoteType.FreeToMove, false, 4, AnimNote.NoteType.FreeToMove, true, 28, 
                AnimNote.NoteType.CombatMove, new Vector3(0.0f, 0.0f, 1.75f), 4, AnimNote.NoteType.CombatMove, Vector3.Zero, 28, AnimNote.NoteType.FreeToMove, true, -1);
            LoadClip(Names.FIGHT_JUMP_BACK, "fightStepBack", Animations.Flags.NoMovementZ, AnimNote.NoteType.FreeToMove, false, 11, AnimNote.NoteType.FreeToMove, true, 28, 
                AnimNote.NoteType.CombatMove, new Vector3(0.0f, 0.0f, -1.75f), 11, AnimNote.NoteType.CombatMove, Vector3.Zero, 28);
            LoadClip(Names.FIGHT_WALK_LEFT, "fightStepLeft", Animations.Flags.NoMovementX, AnimNote.NoteType.FreeToMove, false, 5, AnimNote.NoteType.FreeToMove, true, 28, 
                AnimNote.NoteType.CombatMove, new Vector3(-1.25f, 0.0f, 0.0f), 5, AnimNote.NoteType.CombatMove, Vector3.Zero, 28, AnimNote.NoteType.FreeToMove, true, -1);
            LoadClip(Names.FIGHT_WALK_RIGHT, "fightStepRight", Animations.Flags.NoMovementX, AnimNote.NoteType.FreeToMove, false, 5, AnimNote.NoteType.FreeToMove, true, 28, 
                AnimNote.NoteType.CombatMove, new Vector3(1.25f, 0.0f, 0.0f), 5, AnimNote.NoteType.CombatMove, Vector3.Zero, 28, AnimNote.NoteType.FreeToMove, true, -1);
        }

        // take a source animation and mirror it about the XZ plane, switching right and left bones
        // this sets up everything needed for a mirrored anim
        private static void MirrorClip(Names source, Names dest)
        {
            // find all the keyframes that apply to this clip
            var clip = m_Clips[(int)source];
            
            // make copies so we don't overwrite the source data, or the prev reaction data
            var dupClip = clip.Clone();


            // we use these below to map from 1 bone to another
            int[] boneMap = new int[AnimationPlayer.BONE_COUNT];
            // Maps each bone name to its bone index. Every Left or Right bone named here needs its
            // counterpart in the map, or the lookup below throws.
            var nameMap = ActorManager.BoneNameMap;

            // flip the attack notes
            for (int i = 0; i < dupClip.Notes.Count; i++)
            {
                // Writing the note back into the list afterwards keeps the change whether AnimNote
                // is a value type or a reference type.
                AnimNote note = (AnimNote)dupClip.Notes[i];
                if (note.Type == AnimNote.NoteType.AttackStart || note.Type == AnimNote.NoteType.AttackEnd)
                {
                    //if this is an AttackStart, extraData should be 2 flip to 3
                    int extraData = (int)note.ExtraInfo;
                    // Swaps sides 2 and 3; any other value passes through. The cast requires the
                    // extra info to be a boxed int.
                    if (extraData == 2) extraData = 3;
                    else if (extraData == 3) extraData = 2;

                    note.ExtraInfo = extraData;
                }
                dupClip.Notes[i] = note;
            }

            // create opposite-bone maps
            foreach (string curBone in nameMap.Keys)
            {
                string oppositeBone;
                // String.Replace replaces every occurrence, so "LeftHand" becomes "RightHand". A
                // name with neither prefix gets Right swapped anywhere in it, and a name with no
                // side text, such as "Spine", maps to itself.
                if (curBone.StartsWith("Left"))
                {
                    oppositeBone = curBone.Replace("Left", "Right");
                }
                else
                {
                    oppositeBone = curBone.Replace("Right", "Left");
                }

                // boneMap starts as all zeros, so a bone index missing from nameMap maps to bone
                // 0.
                boneMap[nameMap[curBone]] = nameMap[oppositeBone];
            }

            // flip the animation
            foreach (Keyframe k in dupClip.Keyframes)
            {
                // This renames the channel only. The transform is still the source bone's and is
                // re-solved in the loop below.
                k.Bone = boneMap[k.Bone];
            }

            // sort the keyframes again
            dupClip.Keyframes.Sort(delegate(Keyframe a, Keyframe b)
            {
                if (a.Time != b.Time) return a.Time.CompareTo(b.Time);
                else return a.Bone.CompareTo(b.Bone);
            });

            // setup mirror matrices
            Matrix backwardRemoval = Matrix.Identity;
            // Both matrices are the identity with X negated, so the product below reflects a world
            // transform, applies it, and reflects back.
            backwardRemoval.M11 *= -1.0f;
            Matrix forwardRemoval = Matrix.Identity;
            forwardRemoval.M11 *= -1.0f;

            // flip the transform
            // copy it first
            SkinningData skinData = ActorManager.SkinningData;
            int numBones = skinData.BindPose.Count;
            Matrix[] boneTransformClip = new Matrix[numBones];
            Matrix[] boneTransformDup = new Matrix[numBones];
            List<Keyframe> keysDup = new List<Keyframe>();
            List<Keyframe> keysClip = new List<Keyframe>();

            // Processes one time step per pass. For example, 30 bones and 40 samples give 1200
            // keys, and curKey goes 0, 30, …, 1170. The asserts require exactly one key per bone
            // at each time.
            int curKey = 0;
            while (curKey < dupClip.Keyframes.Count)
            {
                keysDup.Clear();
                keysClip.Clear();

                // grab the keyframes at a specific time, one for each bone
                float time = dupClip.Keyframes[curKey].Time;
                for (int k = 0; k < numBones; ++k)
                {
                    keysDup.Add(dupClip.Keyframes[curKey + k]);
                    keysClip.Add(clip.Keyframes[curKey + k]);

                    ErrorHandler.Assert(keysDup[k].Time == time);
                    ErrorHandler.Assert(keysClip[k].Time == time);
                    ErrorHandler.Assert(keysClip[k].Bone == keysDup[k].Bone);
                    ErrorHandler.Assert(keysClip[k].Bone == k);
                }

                // build the heirarchy transforms
                // root
                boneTransformClip[0] = Matrix.Identity;
                boneTransformDup[0] = Matrix.Identity;

                // rest
                for (int bone = 1; bone < numBones; ++bone)
                {
                    int parentBone = skinData.SkeletonHierarchy[bone];
                    // Requires every parent index to be lower than its child's, so the parent's
                    // entry is already filled.
                    boneTransformClip[bone] = keysClip[parentBone].Transform * boneTransformClip[parentBone];
                }

                // The source chain is built in full first, because the mirrored bone can read
                // boneTransformClip of an opposite bone with a higher index.
                for (int bone = 1; bone < numBones; ++bone)
                {
                    int parentBone = skinData.SkeletonHierarchy[bone];
                    // keysDup[parentBone] was already rewritten earlier in this loop, so each bone
                    // is solved against its parent's mirrored pose.
                    boneTransformDup[bone] = keysDup[parentBone].Transform * boneTransformDup[parentBone];

                    // get the bone's opposite
                    int oppositeBone = boneMap[bone];

                    Matrix invBoneTransformDup = Matrix.Invert(boneTransformDup[bone]);
                    Matrix xformClip = keysClip[oppositeBone].Transform;
                    // Takes the opposite bone's world pose in the source, relative to its bind
                    // pose, reflects it, and then removes the mirrored parent chain to get this
                    // bone's new local transform. Matrix.Invert of InverseBindPose[bone] is this
                    // bone's bind pose.
                    keysDup[bone].Transform = Matrix.Invert(skinData.InverseBindPose[bone]) * forwardRemoval
                        * skinData.InverseBindPose[oppositeBone]
                        * xformClip
                        * boneTransformClip[oppositeBone]
                        * backwardRemoval
                        * invBoneTransformDup;
                }

                curKey += numBones;
            }

            // Fails unless the keyframe count is an exact multiple of the bone count.
            ErrorHandler.Assert(curKey == dupClip.Keyframes.Count);

            // Only the source entry is recorded, and the destination slot is overwritten even if
            // something was loaded there.
            Animations.Mirror[(int)source] = dest;
            m_Clips[(int)dest] = dupClip;
        }

        private static void LoadClip(Names name, string path, params object[] info)
        {
            // A missing asset leaves the slot and its notes untouched, and the flags are never
            // parsed.
            AnimationClip clip = ContentCacher.GetAnimation("../Animation/" + path);
            if (clip == null)
            {
                return;
            }

            // The clip is stored before parsing, and the steps below change this same object in
            // place.
            m_Clips[(int)name] = clip;

            // parse the clip
            clip.Notes = new List<object>();
            int curIndex = 0;
            bool bFlip = false;
            bool bNoMovementX = false;
            bool bNoMovementZ = false;
            // Entries are classified by runtime type. A Flags value takes one slot and a note
            // takes three, or four for an AttackStart with an end frame. Anything else, such as a
            // stray int, is skipped.
            while (info.Length > curIndex)
            {
                // handle flags
                if (info[curIndex] is Flags)
                {
                    if ((Flags)info[curIndex] == Flags.Flip180) bFlip = true;
                    if ((Flags)info[curIndex] == Flags.NoMovementX) bNoMovementX = true;
                    if ((Flags)info[curIndex] == Flags.NoMovementZ) bNoMovementZ = true;
                    if ((Flags)info[curIndex] == Flags.IsReactionAnim) clip.IsReactionAnim = true;
                }

                // handle notes
                if (info[curIndex] is AnimNote.NoteType)
                {
                    AnimNote.NoteType noteType = (AnimNote.NoteType)info[curIndex];
                    curIndex++;
                    object userData = info[curIndex++];
                    // The frame slot must hold a boxed int; a float there would throw on the cast.
                    int time = (int)info[curIndex];
                    clip.Notes.Add(new AnimNote(noteType, time, userData));

                    // if it's an attack, there might be an end too
                    if (noteType == AnimNote.NoteType.AttackStart && info[curIndex+1] is int)
                    {
                        noteType = AnimNote.NoteType.AttackEnd;
                        curIndex++;
                        time = (int)info[curIndex];
                        clip.Notes.Add(new AnimNote(noteType, time, userData));
                    }

                    if (noteType == AnimNote.NoteType.RibbonStart && info[curIndex + 1] is int)
                    {
                        noteType = AnimNote.NoteType.RibbonEnd;
                        curIndex++;
                        time = (int)info[curIndex];
                        clip.Notes.Add(new AnimNote(noteType, time, userData));
                    }
                }

                // Steps past the last slot consumed, whether that was a flag, a frame or a skipped
                // entry.
                curIndex++;
            }

            // sort the notes
            clip.Notes.Sort(delegate(object a, object b) { float aTime = ((AnimNote)a).Time; return aTime.CompareTo(((AnimNote)b).Time); });

            // Every bone except 1 and 20 loses its animated translation and takes its bind-pose
            // offset. Bones 1 and 20 keep their keyed translation, and only bone 1 is then
            // affected by the flags.
            foreach (Keyframe k in clip.Keyframes)
            {
                // remove translation
                Matrix xForm = k.Transform;
                xForm.Translation = ActorManager.SkinningData.BindPose[k.Bone].Translation;
                // handle the flag stuff
                if (k.Bone != 1 && k.Bone != 20)
                {
                    k.Transform = xForm;
                    continue;
                }

                if (bFlip && k.Bone == 1)
                {
                    // Post-multiplying by a half turn about X also negates the Y and Z of the
                    // translation. The movement clears below then act on these rotated values.
                    k.Transform = k.Transform * Matrix.CreateRotationX(MathHelper.Pi);
                }

                // Zeroes the Y component of bone 1's translation after any flip.
                if (bNoMovementX && k.Bone == 1)
                {
                    // this assumes no X movement
                    Matrix xForm2 = k.Transform;
                    Vector3 translation2 = xForm2.Translation;
                    translation2.Y = 0.0f;
                    xForm2.Translation = translation2;
                    k.Transform = xForm2;
                }

                // Zeroes the Z component of bone 1's translation after any flip, so Z movement in
                // the clip is dropped.
                if (bNoMovementZ && k.Bone == 1)
                {
                    // this assumes no Z movement
                    Matrix xForm3 = k.Transform;
                    Vector3 translation3 = xForm3.Translation;
                    translation3.Z = 0.0f;
                    xForm3.Translation = translation3;
                    k.Transform = xForm3;
                }
            }
        }
    }
}
