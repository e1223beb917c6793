using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using SkinnedModel;

namespace ContentPipeline
{
    /// <summary>
    /// Writes SkinningData in the layout SkinnedModel.SkinningDataReader reads: bind poses and
    /// inverse bind poses (a count, then the matrices), then the parent indices (a count, then
    /// each index).
    /// </summary>
    [ContentTypeWriter]
    public class SkinningDataWriter : ContentTypeWriter<SkinningData>
    {
        protected override void Write(ContentWriter output, SkinningData value)
        {
            output.Write(value.BindPose.Count);
            foreach (Matrix m in value.BindPose)
                output.Write(m);
            output.Write(value.InverseBindPose.Count);
            foreach (Matrix m in value.InverseBindPose)
                output.Write(m);
            output.Write(value.SkeletonHierarchy.Count);
            foreach (int parent in value.SkeletonHierarchy)
                output.Write(parent);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SkinnedModel.SkinningDataReader, SkinnedModel";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SkinnedModel.SkinningData, SkinnedModel";
        }
    }

    /// <summary>
    /// Writes an AnimationClip in the layout SkinnedModel.AnimationClipReader reads: the duration
    /// in seconds, the keyframe count, then bone, time and transform of each keyframe.
    /// </summary>
    [ContentTypeWriter]
    public class AnimationClipWriter : ContentTypeWriter<AnimationClip>
    {
        protected override void Write(ContentWriter output, AnimationClip value)
        {
            output.Write(value.Duration);
            output.Write(value.Keyframes.Count);
            foreach (Keyframe keyframe in value.Keyframes)
            {
                output.Write(keyframe.Bone);
                output.Write(keyframe.Time);
                output.Write(keyframe.Transform);
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SkinnedModel.AnimationClipReader, SkinnedModel";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SkinnedModel.AnimationClip, SkinnedModel";
        }
    }
}
