using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using SkinnedModel;

namespace ContentPipeline
{
    /// <summary>
    /// Builds a placeholder AnimationClip from a .clip file. Lines:
    ///   duration seconds
    ///   flip180                  the game turns bone 1 by RotX(pi) at load for this clip, so it is
    ///                            stored turned by RotX(pi) and plays in the bind orientation
    ///   key time bone rx ry rz   a rotation (degrees, about the bone's bind axes) of one bone at a
    ///                            time; between keys rotations are interpolated, outside them held
    /// The clip is sampled every 1/SampleRate seconds from 0 to before the duration; each sample
    /// holds one keyframe per skeleton bone, in bone order: the bind local transform turned by the
    /// bone's rotation (the root's unscaled).
    /// </summary>
    [ContentProcessor(DisplayName = "Animation Clip (placeholder)")]
    public class AnimationClipProcessor : ContentProcessor<TextSource, AnimationClip>
    {
        string skeleton = "skeleton.txt";
        float sampleRate = 10f;

        /// <summary>The skeleton file, relative to the source.</summary>
        [DefaultValue("skeleton.txt")]
        public string Skeleton { get { return skeleton; } set { skeleton = value; } }

        [DefaultValue(10f)]
        public float SampleRate { get { return sampleRate; } set { sampleRate = value; } }

        class Key
        {
            public float Time;
            public Quaternion Rotation;
        }

        public override AnimationClip Process(TextSource input, ContentProcessorContext context)
        {
            string skeletonFile = input.Resolve(Skeleton);
            context.AddDependency(skeletonFile);
            Skeleton bones = ContentPipeline.Skeleton.Load(skeletonFile);

            float duration = 0;
            bool flip = false;
            List<Key>[] keys = new List<Key>[bones.Names.Count];
            foreach (string[] w in input.Lines)
            {
                if (w[0] == "duration")
                {
                    duration = TextSource.F(w, 1);
                }
                else if (w[0] == "flip180")
                {
                    flip = true;
                }
                else if (w[0] == "key")
                {
                    int bone = bones.IndexOf(w[2]);
                    Key key = new Key();
                    key.Time = TextSource.F(w, 1);
                    key.Rotation = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationX(MathHelper.ToRadians(TextSource.F(w, 3)))
                        * Matrix.CreateRotationY(MathHelper.ToRadians(TextSource.F(w, 4)))
                        * Matrix.CreateRotationZ(MathHelper.ToRadians(TextSource.F(w, 5))));
                    if (keys[bone] == null)
                        keys[bone] = new List<Key>();
                    keys[bone].Add(key);
                    keys[bone].Sort((a, b) => a.Time.CompareTo(b.Time));
                }
                else
                {
                    throw new InvalidContentException("Unknown line " + w[0], input.Identity);
                }
            }
            if (duration <= 0)
                throw new InvalidContentException("A clip needs a positive duration.", input.Identity);

            List<Keyframe> keyframes = new List<Keyframe>();
            for (int sample = 0; sample / SampleRate < duration; sample++)
            {
                float time = sample / SampleRate;
                for (int bone = 0; bone < bones.Names.Count; bone++)
                {
                    Matrix transform = Matrix.CreateFromQuaternion(RotationAt(keys[bone], time)) * bones.Local[bone];
                    if (flip && bone == 1)
                        transform = transform * Matrix.CreateRotationX(MathHelper.Pi);
                    keyframes.Add(new Keyframe(bone, time, transform));
                }
            }
            return new AnimationClip(duration, keyframes);
        }

        static Quaternion RotationAt(List<Key> keys, float time)
        {
            if (keys == null)
                return Quaternion.Identity;
            if (time <= keys[0].Time)
                return keys[0].Rotation;
            for (int i = 1; i < keys.Count; i++)
            {
                if (time <= keys[i].Time)
                {
                    float amount = (time - keys[i - 1].Time) / (keys[i].Time - keys[i - 1].Time);
                    return Quaternion.Slerp(keys[i - 1].Rotation, keys[i].Rotation, amount);
                }
            }
            return keys[keys.Count - 1].Rotation;
        }
    }
}
