// Stand-in for MonoGame's EffectProcessor (the fxc/mgfxc shader compiler, which MonoGame runs only under Wine with a
// Windows DLL). It reads the top-level declarations of an .fx file (parameters, techniques, passes) and writes a
// MonoGame OpenGL effect (MGFX version 11, as MonoGame 3.8.6's Effect reads it) that exposes exactly those. It
// translates no HLSL: each entry point's GLSL is written by hand in the .fx, in a comment `/*glsl Entry ... */`, and
// taken as it is; an entry point without one gets a blank shader. In that GLSL:
//   - `uniform vec4 Name[n];` reads the numeric parameter Name (one constant buffer each, as MonoGame uploads it:
//     a register per vector or array element, a 4x4 matrix as its four columns, so `dot(v, M[i])` is column i);
//   - `uniform sampler2D Name;` reads the texture parameter Name, or the texture a `sampler_state` Name names;
//   - `attribute vec4 POSITION0;` and the like are vertex elements, by usage and index;
//   - a vertex shader may use MUL and ends with `gl_Position = Fixup(...)`, both of which the stand-in prepends
//     (Fixup applies MonoGame's posFixup, flipped in render targets, and maps Direct3D's depth range to OpenGL's).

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

        // For entry points without GLSL. The vertex shader collapses every vertex to one point, so 3-D draws leave no
        // pixels. The pixel shader outputs the colour varying; its varying names match MonoGame's SpriteEffect vertex
        // shader, so a pixel-shader-only pass (a SpriteBatch effect) links with SpriteBatch's vertex shader.
        const string VertexShaderCode =
            "#ifdef GL_ES\nprecision highp float;\n#endif\n" +
            "attribute vec4 POSITION0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_Position = vec4(0.0, 0.0, 0.0, 1.0) + POSITION0 * 0.0;\n" +
            "\tvFrontColor = vec4(1.0);\n\tvTexCoord0 = vec4(0.0);\n}\n";

        const string PixelShaderCode =
            "#ifdef GL_ES\nprecision mediump float;\n#endif\n" +
            "varying vec4 vFrontColor;\n" +
            "void main()\n{\n\tgl_FragColor = vFrontColor;\n}\n";

        // Prepended to each hand-written vertex shader: MUL(v, M, i) is the row vector v times the matrix whose columns
        // stand at M[i..i+3]; Fixup does what MonoGame's own vertex shaders do last.
        const string VertexPrelude =
            "#define MUL(v, m, i) vec4(dot(v, m[i]), dot(v, m[i + 1]), dot(v, m[i + 2]), dot(v, m[i + 3]))\n" +
            "uniform vec4 posFixup;\n" +
            "vec4 Fixup(vec4 p)\n{\n\tp.y = p.y * posFixup.y;\n\tp.xy += posFixup.zw * p.ww;\n" +
            "\tp.z = p.z * 2.0 - p.w;\n\treturn p;\n}\n";

        static readonly string[] Usages = { "POSITION", "COLOR", "TEXCOORD", "NORMAL", "BINORMAL", "TANGENT",
            "BLENDINDICES", "BLENDWEIGHT" };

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

            Dictionary<string, string> glsl = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(input.EffectCode, @"/\*glsl\s+(\w+)\s*\n(.*?)\*/", RegexOptions.Singleline))
            {
                glsl[m.Groups[1].Value] = m.Groups[2].Value;
            }
            Dictionary<string, string> samplerTextures = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(code, @"\bsampler\w*\s+(\w+)\s*=\s*sampler_state\s*\{[^}]*\bTexture\s*=\s*<\s*(\w+)\s*>"))
            {
                samplerTextures[m.Groups[1].Value] = m.Groups[2].Value;
            }

            string source = input.Identity != null ? Path.GetFileName(input.Identity.SourceFilename) : "";
            return new CompiledEffectContent(Write(source, parameters, techniques, glsl, samplerTextures));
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

        static byte[] Write(string source, List<Parameter> parameters, List<Technique> techniques,
            Dictionary<string, string> glsl, Dictionary<string, string> samplerTextures)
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

            // One constant buffer per numeric parameter that some GLSL declares as a uniform.
            List<Parameter> buffers = new List<Parameter>();
            foreach (string code in glsl.Values)
            {
                foreach (Match m in Regex.Matches(code, @"\buniform\s+vec4\s+(\w+)"))
                {
                    Parameter p = parameters.Find(x => x.Name == m.Groups[1].Value);
                    if (p != null && !buffers.Contains(p))
                    {
                        buffers.Add(p);
                    }
                }
            }

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(buffers.Count);
            foreach (Parameter p in buffers)
            {
                int registers = (p.Class == ClassMatrix ? p.Columns : p.Rows) * Math.Max(1, p.Elements);
                w.Write(p.Name);
                w.Write((short)(16 * registers));
                w.Write(1);
                w.Write(parameters.IndexOf(p));
                w.Write((ushort)0);
            }

            w.Write(shaderKeys.Count);
            foreach (string key in shaderKeys)
            {
                bool vertex = key[0] == 'V';
                string code;
                if (!glsl.TryGetValue(key.Substring(1), out code))
                {
                    code = vertex ? VertexShaderCode : PixelShaderCode;
                }
                else if (vertex)
                {
                    code = VertexPrelude + code;
                }
                byte[] bytes = Encoding.ASCII.GetBytes(code);
                w.Write(vertex);
                w.Write(source);
                w.Write(key.Substring(1));
                w.Write(bytes.Length);
                w.Write(bytes);

                // Samplers: those that read a texture parameter, in texture slots from 0. A sampler the GLSL binds
                // itself (`layout(binding = N)`, a `register(sN)` sampler reading what the game put in slot N) is left
                // out, so that applying the effect leaves that slot as it is.
                List<KeyValuePair<string, int>> samplers = new List<KeyValuePair<string, int>>();
                foreach (Match m in Regex.Matches(code, @"^\s*uniform\s+sampler\w*\s+(\w+)", RegexOptions.Multiline))
                {
                    string texture;
                    if (!samplerTextures.TryGetValue(m.Groups[1].Value, out texture))
                    {
                        texture = m.Groups[1].Value;
                    }
                    Parameter p = parameters.Find(x => x.Name == texture && x.Class == ClassObject);
                    if (p != null)
                    {
                        samplers.Add(new KeyValuePair<string, int>(m.Groups[1].Value, parameters.IndexOf(p)));
                    }
                }
                w.Write((byte)samplers.Count);
                for (int s = 0; s < samplers.Count; s++)
                {
                    w.Write((byte)0); // Sampler2D
                    w.Write((byte)s); // texture slot
                    w.Write((byte)s); // sampler slot
                    w.Write(false);   // no sampler state
                    w.Write(samplers[s].Key);
                    w.Write((byte)samplers[s].Value);
                }

                List<int> used = new List<int>();
                for (int b = 0; b < buffers.Count; b++)
                {
                    if (Regex.IsMatch(code, @"\buniform\s+vec4\s+" + buffers[b].Name + @"\b"))
                    {
                        used.Add(b);
                    }
                }
                w.Write((byte)used.Count);
                foreach (int b in used)
                {
                    w.Write((byte)b);
                }

                MatchCollection attributes = Regex.Matches(code, @"\battribute\s+\w+\s+([A-Z]+)(\d+)");
                w.Write((byte)attributes.Count);
                foreach (Match m in attributes)
                {
                    w.Write(m.Groups[1].Value + m.Groups[2].Value);
                    w.Write((byte)Array.IndexOf(Usages, m.Groups[1].Value));
                    w.Write(byte.Parse(m.Groups[2].Value));
                    w.Write((short)0);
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
