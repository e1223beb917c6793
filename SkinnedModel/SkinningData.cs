using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>
    /// The skeleton of a skinned model, stored in its Tag: the bind pose and inverse bind pose of
    /// each bone, and each bone's parent index (-1 for the root). Bones are in index order, every
    /// parent before its children.
    /// </summary>
    public class SkinningData
    {
        public SkinningData(List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public List<Matrix> BindPose { get; private set; }
        public List<Matrix> InverseBindPose { get; private set; }
        public List<int> SkeletonHierarchy { get; private set; }
    }

    /// <summary>
    /// Reads SkinningData from an .xnb: the bind pose, the inverse bind pose (a count, then a
    /// matrix each) and the hierarchy (a count, then a parent index each).
    /// </summary>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            List<Matrix> bindPose = ReadMatrices(input);
            List<Matrix> inverseBindPose = ReadMatrices(input);
            List<int> hierarchy = new List<int>();
            for (int count = input.ReadInt32(); count > 0; count--)
                hierarchy.Add(input.ReadInt32());
            return new SkinningData(bindPose, inverseBindPose, hierarchy);
        }

        static List<Matrix> ReadMatrices(ContentReader input)
        {
            List<Matrix> matrices = new List<Matrix>();
            for (int count = input.ReadInt32(); count > 0; count--)
                matrices.Add(input.ReadMatrix());
            return matrices;
        }
    }
}
