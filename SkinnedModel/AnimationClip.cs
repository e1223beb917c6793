using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>
    /// One bone's local transform at a time (in seconds) of a clip. A class, since the game
    /// remaps bones and transforms in place.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, float time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; set; }
        public float Time { get; private set; }
        public Matrix Transform { get; set; }
    }

    /// <summary>
    /// An animation: its length in seconds and its keyframes, sorted by time then bone. Notes
    /// (boxed AnimNotes) and IsReactionAnim are filled in by the game after loading.
    /// </summary>
    public class AnimationClip
    {
        public AnimationClip(float duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
            Notes = new List<object>();
        }

        public float Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }
        public List<object> Notes { get; set; }
        public bool IsReactionAnim { get; set; }

        /// <summary>
        /// A deep copy: new keyframes and a new notes list, so the copy can be changed in place.
        /// </summary>
        public AnimationClip Clone()
        {
            List<Keyframe> keyframes = new List<Keyframe>(Keyframes.Count);
            foreach (Keyframe k in Keyframes)
                keyframes.Add(new Keyframe(k.Bone, k.Time, k.Transform));
            AnimationClip clip = new AnimationClip(Duration, keyframes);
            clip.Notes = new List<object>(Notes);
            clip.IsReactionAnim = IsReactionAnim;
            return clip;
        }
    }

    /// <summary>
    /// Reads an AnimationClip from an .xnb: the duration, a keyframe count, then bone, time and
    /// transform of each keyframe.
    /// </summary>
    public class AnimationClipReader : ContentTypeReader<AnimationClip>
    {
        protected override AnimationClip Read(ContentReader input, AnimationClip existingInstance)
        {
            float duration = input.ReadSingle();
            int count = input.ReadInt32();
            List<Keyframe> keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
            {
                int bone = input.ReadInt32();
                float time = input.ReadSingle();
                keyframes.Add(new Keyframe(bone, time, input.ReadMatrix()));
            }
            return new AnimationClip(duration, keyframes);
        }
    }
}
