using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace ContentPipeline
{
    /// <summary>
    /// The placeholder skeleton, read from a text file of lines
    /// "bone name parent x y z dx dy dz": parent is a bone named earlier ("-" for the root), (x y z)
    /// the bone's bind position in model space (metres, Y up, facing -Z) and (dx dy dz) the
    /// direction of its local X axis (along the limb). Bones are indexed in file order.
    /// </summary>
    public class Skeleton
    {
        public List<string> Names = new List<string>();
        public List<int> Parents = new List<int>();
        public List<Matrix> World = new List<Matrix>();
        public List<Matrix> Local = new List<Matrix>();

        public static Skeleton Load(string fileName)
        {
            Skeleton skeleton = new Skeleton();
            foreach (string[] words in TextSource.Read(fileName).Lines)
            {
                if (words[0] != "bone")
                    continue;
                int parent = words[2] == "-" ? -1 : skeleton.IndexOf(words[2]);
                Vector3 position = new Vector3(TextSource.F(words, 3), TextSource.F(words, 4), TextSource.F(words, 5));
                Vector3 direction = new Vector3(TextSource.F(words, 6), TextSource.F(words, 7), TextSource.F(words, 8));
                Matrix world = Frame(position, direction);
                skeleton.Names.Add(words[1]);
                skeleton.Parents.Add(parent);
                skeleton.World.Add(world);
                skeleton.Local.Add(parent < 0 ? world : world * Matrix.Invert(skeleton.World[parent]));
            }
            return skeleton;
        }

        public int IndexOf(string name)
        {
            int index = Names.IndexOf(name);
            if (index < 0)
                throw new ArgumentException("Unknown bone " + name);
            return index;
        }

        /// <summary>
        /// A frame at position whose X axis is direction; Y is taken perpendicular to X and to the
        /// model's Z axis (to Y if X is nearly along Z).
        /// </summary>
        static Matrix Frame(Vector3 position, Vector3 direction)
        {
            Vector3 x = Vector3.Normalize(direction);
            Vector3 reference = Math.Abs(x.Z) < 0.9f ? Vector3.UnitZ : Vector3.UnitY;
            Vector3 y = Vector3.Normalize(Vector3.Cross(reference, x));
            Vector3 z = Vector3.Cross(x, y);
            return new Matrix(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, position.X, position.Y, position.Z, 1);
        }

        /// <summary>
        /// The skinning data: local bind poses (the root's scaled by rootScale, which the game
        /// undoes for the player skeleton), inverse bind poses of the unscaled skeleton, parents.
        /// </summary>
        public SkinningData ToSkinningData(float rootScale)
        {
            List<Matrix> bindPose = new List<Matrix>(Local);
            bindPose[0] = bindPose[0] * Matrix.CreateScale(rootScale);
            List<Matrix> inverseBindPose = new List<Matrix>();
            foreach (Matrix world in World)
                inverseBindPose.Add(Matrix.Invert(world));
            return new SkinningData(bindPose, inverseBindPose, new List<int>(Parents));
        }

        public Dictionary<string, int> NameMap()
        {
            Dictionary<string, int> map = new Dictionary<string, int>();
            for (int i = 0; i < Names.Count; i++)
                map.Add(Names[i], i);
            return map;
        }
    }
}
