using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    /// <summary>
    /// Builds a plain placeholder model (ball, debug shapes, stadium) from a .mesh file. Lines:
    ///   effect file.fx                      every mesh gets its own material of this effect,
    ///                                       compiled by PlaceholderEffectProcessor (else BasicEffect)
    ///   texture file.png / color r g b      the effect's Texture and Color of the meshes after it
    ///   box mesh x0 y0 z0 x1 y1 z1          an axis-aligned box
    ///   sphere mesh x y z r                 a sphere
    ///   crowd name x y z [dx dy dz n]       a crowd billboard position (n of them, stepping by d);
    ///                                       any crowd line makes the Tag
    ///                                       object[]{ List&lt;Matrix&gt;, List&lt;string&gt; }
    /// </summary>
    [ContentProcessor(DisplayName = "Mesh Model (placeholder)")]
    public class MeshModelProcessor : ContentProcessor<TextSource, ModelContent>
    {
        public override ModelContent Process(TextSource input, ContentProcessorContext context)
        {
            string effect = null, texture = null;
            Vector3? color = null;
            List<Matrix> crowd = new List<Matrix>();
            List<string> crowdNames = new List<string>();
            Dictionary<string, MaterialContent> materials = new Dictionary<string, MaterialContent>();
            MeshSet meshes = new MeshSet(false, name => materials[name]);
            foreach (string[] w in input.Lines)
            {
                if ((w[0] == "box" || w[0] == "sphere") && !materials.ContainsKey(w[1]))
                {
                    materials.Add(w[1], Material(effect, texture, color));
                }
                if (w[0] == "effect")
                {
                    effect = input.Resolve(w[1]);
                }
                else if (w[0] == "texture")
                {
                    texture = input.Resolve(w[1]);
                }
                else if (w[0] == "color")
                {
                    color = new Vector3(TextSource.F(w, 1), TextSource.F(w, 2), TextSource.F(w, 3));
                }
                else if (w[0] == "box")
                {
                    meshes.Box(w[1], new Vector3(TextSource.F(w, 2), TextSource.F(w, 3), TextSource.F(w, 4)),
                        new Vector3(TextSource.F(w, 5), TextSource.F(w, 6), TextSource.F(w, 7)));
                }
                else if (w[0] == "sphere")
                {
                    meshes.Sphere(w[1], new Vector3(TextSource.F(w, 2), TextSource.F(w, 3), TextSource.F(w, 4)), TextSource.F(w, 5));
                }
                else if (w[0] == "crowd")
                {
                    Vector3 position = new Vector3(TextSource.F(w, 2), TextSource.F(w, 3), TextSource.F(w, 4));
                    Vector3 step = w.Length > 8 ? new Vector3(TextSource.F(w, 5), TextSource.F(w, 6), TextSource.F(w, 7)) : Vector3.Zero;
                    int count = w.Length > 8 ? int.Parse(w[8]) : 1;
                    for (int i = 0; i < count; i++)
                    {
                        crowd.Add(Matrix.CreateTranslation(position + step * i));
                        crowdNames.Add(w[1]);
                    }
                }
                else
                {
                    throw new InvalidContentException("Unknown line " + w[0], input.Identity);
                }
            }

            ModelContent model = context.Convert<NodeContent, ModelContent>(meshes.Finish("root", input.Identity), new PlaceholderModelProcessor());
            if (crowd.Count > 0)
                model.Tag = new object[] { crowd, crowdNames };
            return model;
        }

        static MaterialContent Material(string effect, string texture, Vector3? color)
        {
            if (effect == null)
                return new BasicMaterialContent();
            EffectMaterialContent material = new EffectMaterialContent();
            material.Effect = new ExternalReference<EffectContent>(effect);
            if (texture != null)
                material.Textures.Add("Texture", new ExternalReference<TextureContent>(texture));
            if (color != null)
                material.OpaqueData.Add("Color", color.Value);
            return material;
        }
    }

    /// <summary>
    /// The standard model processor, but effect materials are compiled by the fx compiler's
    /// stand-in (MonoGame's EffectProcessor needs Wine).
    /// </summary>
    [ContentProcessor(DisplayName = "Model (placeholder effects)")]
    public class PlaceholderModelProcessor : ModelProcessor
    {
        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            return context.Convert<MaterialContent, MaterialContent>(material, new PlaceholderMaterialProcessor());
        }
    }

    /// <summary>
    /// The standard material processor, compiling effects with PlaceholderEffectProcessor.
    /// </summary>
    [ContentProcessor(DisplayName = "Material (placeholder effects)")]
    public class PlaceholderMaterialProcessor : MaterialProcessor
    {
        protected override ExternalReference<CompiledEffectContent> BuildEffect(ExternalReference<EffectContent> effect, ContentProcessorContext context)
        {
            // By name: the processor lives in the stand-in's assembly, which the .mgcb references.
#pragma warning disable CS0618
            return context.BuildAsset<EffectContent, CompiledEffectContent>(effect, "PlaceholderEffectProcessor");
#pragma warning restore CS0618
        }
    }
}
