// Stand-in for MonoGame's EffectProcessor (the fxc/mgfxc shader compiler, which MonoGame runs only under Wine with a
// Windows DLL). It reads the top-level declarations of an .fx file (parameters, techniques, passes) and writes a
// MonoGame OpenGL effect (MGFX version 11, as MonoGame 3.8.6's Effect reads it) that exposes exactly those, with
// blank GLSL shaders. Parameters are not bound to any shader uniform.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace EffectCompiler
{
    [ContentProcessor(DisplayName = "Placeholder Effect (blank GLSL) - EffectCompiler stand-in")]
    public class PlaceholderEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        // EffectParameterClass and EffectParameterType values of MonoGame.
        const byte ClassScalar = 0, ClassVector = 1, ClassMatrix = 2, ClassObject = 3;
        const byte TypeBool = 1, TypeInt32 = 2, TypeSingle = 3, TypeTexture1D = 6, TypeTexture2D = 7,
            TypeTexture3D = 8, TypeTextureCube = 9;

        // The vertex shader collapses every vertex to one point, so 3-D draws leave no pixels. The pixel shader outputs
        // the colour varying; its varying names match MonoGame's SpriteEffect vertex shader, so a pixel-shader-only pass
        // (a SpriteBatch effect) links with SpriteBatch's vertex shader and draws sprites in their tint colour.
        const string VertexShaderCode =
            "#ifdef GL_ES\nprecision highp float;\n#endif\n" +
            "attribute vec4 vs_v0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_Position = vec4(0.0, 0.0, 0.0, 1.0) + vs_v0 * 0.0;\n" +
            "\tvFrontColor = vec4(1.0);\n\tvTexCoord0 = vec4(0.0);\n}\n";

        const string PixelShaderCode =
            "#ifdef GL_ES\nprecision mediump float;\n#endif\n" +
            "varying vec4 vFrontColor;\n" +
            "void main()\n{\n\tgl_FragColor = vFrontColor;\n}\n";

        class Parameter
        {
            public string Name;
            public byte Class, Type, Rows, Columns;
            public int Elements;
        }

        class Pass
        {
            public string Name, VertexShader, PixelShader;
        }

        class Technique
        {
            public string Name;
            public List<Pass> Passes = new List<Pass>();
        }

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            if (context.TargetPlatform == TargetPlatform.Windows)
            {
                throw new InvalidContentException("PlaceholderEffectProcessor writes OpenGL effects only.", input.Identity);
            }

            string code = Regex.Replace(input.EffectCode, @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
            code = Regex.Replace(code, @"^\s*#[^\n]*", " ", RegexOptions.Multiline);

            List<Parameter> parameters = new List<Parameter>();
            foreach (string statement in TopLevelStatements(code))
            {
                Parameter p = ParseParameter(statement);
                if (p != null && !parameters.Exists(x => x.Name == p.Name))
                {
                    parameters.Add(p);
                }
            }

            List<Technique> techniques = ParseTechniques(code);
            if (techniques.Count == 0)
            {
                throw new InvalidContentException("The effect declares no technique.", input.Identity);
            }

            string source = input.Identity != null ? Path.GetFileName(input.Identity.SourceFilename) : "";
            return new CompiledEffectContent(Write(source, parameters, techniques));
        }

        // Statements at brace depth 0; function bodies and struct bodies are dropped, initialisers are skipped.
        static List<string> TopLevelStatements(string code)
        {
            List<string> result = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            bool keep = true;
            foreach (char c in code)
            {
                if (c == '{')
                {
                    if (depth == 0)
                    {
                        keep = current.ToString().Contains('=');
                    }
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                    if (depth == 0 && !keep)
                    {
                        current.Clear();
                        keep = true;
                    }
                }
                else if (depth == 0 && c == ';')
                {
                    result.Add(current.ToString().Trim());
                    current.Clear();
                }
                else if (depth == 0)
                {
                    current.Append(c);
                }
            }
            return result;
        }

        static readonly Regex DeclarationRegex = new Regex(
            @"^(?:(?:uniform|const|extern|shared)\s+)*([A-Za-z_]\w*)\s+([A-Za-z_]\w*)\s*(?:\[\s*(\d+)\s*\])?\s*(?::|=|$)",
            RegexOptions.Singleline);

        static Parameter ParseParameter(string statement)
        {
            Match m = DeclarationRegex.Match(statement);
            if (!m.Success || Regex.IsMatch(statement, @"\bstatic\b"))
            {
                return null;
            }

            string type = m.Groups[1].Value;
            Parameter p = new Parameter { Name = m.Groups[2].Value, Rows = 1, Columns = 1 };
            p.Elements = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;

            Match numeric = Regex.Match(type, @"^(float|int|bool)([1-4])?(?:x([1-4]))?$");
            string lower = type.ToLowerInvariant();
            if (numeric.Success)
            {
                string scalar = numeric.Groups[1].Value;
                p.Type = scalar == "float" ? TypeSingle : scalar == "int" ? TypeInt32 : TypeBool;
                if (numeric.Groups[3].Success)
                {
                    p.Class = ClassMatrix;
                    p.Rows = byte.Parse(numeric.Groups[2].Value);
                    p.Columns = byte.Parse(numeric.Groups[3].Value);
                }
                else if (numeric.Groups[2].Success)
                {
                    p.Class = ClassVector;
                    p.Columns = byte.Parse(numeric.Groups[2].Value);
                }
                else
                {
                    p.Class = ClassScalar;
                }
            }
            else if (type == "matrix")
            {
                p.Class = ClassMatrix;
                p.Type = TypeSingle;
                p.Rows = 4;
                p.Columns = 4;
            }
            else if (lower.StartsWith("texture") || lower.StartsWith("sampler") && !statement.Contains("sampler_state"))
            {
                p.Class = ClassObject;
                p.Rows = 0;
                p.Columns = 0;
                // An untyped `texture` becomes Texture2D, as MonoGame types a texture by the 2-D sampler reading it.
                p.Type = lower.EndsWith("1d") ? TypeTexture1D
                    : lower.EndsWith("3d") ? TypeTexture3D
                    : lower.EndsWith("cube") ? TypeTextureCube
                    : TypeTexture2D;
            }
            else
            {
                return null;
            }
            return p;
        }

        static List<Technique> ParseTechniques(string code)
        {
            List<Technique> techniques = new List<Technique>();
            foreach (Match t in Regex.Matches(code, @"\btechnique(?:10|11)?\s+(\w+)[^{]*\{"))
            {
                Technique technique = new Technique { Name = t.Groups[1].Value };
                int start = t.Index + t.Length, depth = 1, end = start;
                while (end < code.Length && depth > 0)
                {
                    depth += code[end] == '{' ? 1 : code[end] == '}' ? -1 : 0;
                    end++;
                }

                string body = code.Substring(start, end - start);
                foreach (Match pass in Regex.Matches(body, @"\bpass\s+(\w+)[^{]*\{([^}]*)\}"))
                {
                    technique.Passes.Add(new Pass
                    {
                        Name = pass.Groups[1].Value,
                        VertexShader = ShaderFunction(pass.Groups[2].Value, "VertexShader"),
                        PixelShader = ShaderFunction(pass.Groups[2].Value, "PixelShader")
                    });
                }
                techniques.Add(technique);
            }
            return techniques;
        }

        static string ShaderFunction(string passBody, string stage)
        {
            Match m = Regex.Match(passBody, stage + @"\s*=\s*compile\s+\w+\s+(\w+)\s*\(");
            return m.Success ? m.Groups[1].Value : null;
        }

        static byte[] Write(string source, List<Parameter> parameters, List<Technique> techniques)
        {
            // Shaders, one per distinct entry point and stage.
            List<string> shaderKeys = new List<string>();
            foreach (Technique t in techniques)
            {
                foreach (Pass p in t.Passes)
                {
                    foreach (string key in new[] { p.VertexShader == null ? null : "V" + p.VertexShader,
                        p.PixelShader == null ? null : "P" + p.PixelShader })
                    {
                        if (key != null && !shaderKeys.Contains(key))
                        {
                            shaderKeys.Add(key);
                        }
                    }
                }
            }

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(0); // constant buffers

            w.Write(shaderKeys.Count);
            foreach (string key in shaderKeys)
            {
                bool vertex = key[0] == 'V';
                byte[] glsl = Encoding.ASCII.GetBytes(vertex ? VertexShaderCode : PixelShaderCode);
                w.Write(vertex);
                w.Write(source);
                w.Write(key.Substring(1));
                w.Write(glsl.Length);
                w.Write(glsl);
                w.Write((byte)0); // samplers
                w.Write((byte)0); // constant buffers
                if (vertex)
                {
                    w.Write((byte)1); // attribute: POSITION0
                    w.Write("vs_v0");
                    w.Write((byte)0);
                    w.Write((byte)0);
                    w.Write((short)0);
                }
                else
                {
                    w.Write((byte)0);
                }
            }

            w.Write(parameters.Count);
            foreach (Parameter p in parameters)
            {
                WriteParameter(w, p, p.Name, p.Elements);
            }

            w.Write(techniques.Count);
            foreach (Technique t in techniques)
            {
                w.Write(t.Name);
                w.Write(0); // annotations
                w.Write(t.Passes.Count);
                foreach (Pass p in t.Passes)
                {
                    w.Write(p.Name);
                    w.Write(0); // annotations
                    w.Write(p.VertexShader == null ? -1 : shaderKeys.IndexOf("V" + p.VertexShader));
                    w.Write(p.PixelShader == null ? -1 : shaderKeys.IndexOf("P" + p.PixelShader));
                    w.Write(false); // blend state
                    w.Write(false); // depth-stencil state
                    w.Write(false); // rasterizer state
                }
            }
            w.Flush();

            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Write((byte)11); // MGFX version
            f.Write((byte)0);  // profile: OpenGL
            f.Write(Hash(body.ToArray()));
            f.Write(body.ToArray());
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Flush();
            return file.ToArray();
        }

        static void WriteParameter(BinaryWriter w, Parameter p, string name, int elements)
        {
            w.Write(p.Class);
            w.Write(p.Type);
            w.Write(name);
            w.Write(""); // semantic
            w.Write(0);  // annotations
            w.Write(p.Rows);
            w.Write(p.Columns);
            w.Write(elements);
            for (int i = 0; i < elements; i++)
            {
                WriteParameter(w, p, "", 0);
            }
            w.Write(0); // struct members
            if (elements == 0 && p.Class != ClassObject)
            {
                w.Write(new byte[4 * p.Rows * p.Columns]);
            }
        }

        // The effect key MonoGame's compiler writes (FNV-1 variant over the body).
        static int Hash(byte[] data)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in data)
                {
                    hash = (hash ^ b) * 16777619;
                }
                hash += hash << 13;
                hash ^= hash >> 7;
                hash += hash << 3;
                hash ^= hash >> 17;
                hash += hash << 5;
                return hash;
            }
        }
    }
}
