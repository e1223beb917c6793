using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    /// <summary>
    /// Builds a skinned placeholder model from a .skinmodel file. Its Tag is
    /// object[]{ SkinningData, Dictionary&lt;string,int&gt; bone name to index }. Lines:
    ///   part mesh bone sx sy sz [dx dy dz]  an octahedron with half-extents (sx sy sz) along the
    ///                                       bone's bind axes, centred at (dx dy dz) in the bone's
    ///                                       frame, skinned wholly to that bone
    ///   offset ry rx ty                     later parts are authored for a draw offset
    ///                                       RotY(ry)·RotX(rx)·T(0,ty,0) (degrees), so their
    ///                                       vertices are stored times its inverse
    /// Every part's effect is a BasicEffect (it has the Texture parameter the game reads).
    /// </summary>
    [ContentProcessor(DisplayName = "Skinned Model (placeholder)")]
    public class SkinnedModelProcessor : ContentProcessor<TextSource, ModelContent>
    {
        string skeleton = "skeleton.txt";
        float rootScale = 1f;

        /// <summary>The skeleton file, relative to the source.</summary>
        [DefaultValue("skeleton.txt")]
        public string Skeleton { get { return skeleton; } set { skeleton = value; } }

        /// <summary>Scale stored in the root's bind pose (0.01 for the player, whose game code multiplies it by 100).</summary>
        [DefaultValue(1f)]
        public float RootScale { get { return rootScale; } set { rootScale = value; } }

        public override ModelContent Process(TextSource input, ContentProcessorContext context)
        {
            string skeletonFile = input.Resolve(Skeleton);
            context.AddDependency(skeletonFile);
            Skeleton bones = ContentPipeline.Skeleton.Load(skeletonFile);

            BasicMaterialContent material = new BasicMaterialContent();
            MeshSet meshes = new MeshSet(true, name => material);
            Matrix offsetInverse = Matrix.Identity;
            foreach (string[] words in input.Lines)
            {
                if (words[0] == "offset")
                {
                    Matrix offset = Matrix.CreateRotationY(MathHelper.ToRadians(TextSource.F(words, 1)))
                        * Matrix.CreateRotationX(MathHelper.ToRadians(TextSource.F(words, 2)))
                        * Matrix.CreateTranslation(0, TextSource.F(words, 3), 0);
                    offsetInverse = Matrix.Invert(offset);
                }
                else if (words[0] == "part")
                {
                    int bone = bones.IndexOf(words[2]);
                    Vector3 size = new Vector3(TextSource.F(words, 3), TextSource.F(words, 4), TextSource.F(words, 5));
                    Vector3 centre = words.Length > 8
                        ? new Vector3(TextSource.F(words, 6), TextSource.F(words, 7), TextSource.F(words, 8)) : Vector3.Zero;
                    meshes.Octahedron(words[1], centre, size, bones.World[bone] * offsetInverse, bone);
                }
                else
                {
                    throw new InvalidContentException("Unknown line " + words[0], input.Identity);
                }
            }

            ModelContent model = context.Convert<NodeContent, ModelContent>(meshes.Finish("root", input.Identity), new ModelProcessor());
            model.Tag = new object[] { bones.ToSkinningData(RootScale), bones.NameMap() };
            return model;
        }
    }
}
