using System.IO;
using System.Text;

namespace GravityMatch.ContentPack
{
    /// <summary>
    /// Packs the GLSL in ContentSource/Shaders into MonoGame's MGFX effect format (version 10, OpenGL profile)
    /// inside XNB files: Shaders/particles.xnb and Shaders/bloom.xnb.
    /// </summary>
    static class Effects
    {
        const byte Scalar = 0, Vector = 1, Matrix = 2, Object = 3;
        const byte Bool = 1, Single = 3, Texture2D = 7;
        const byte Position = 0, Color = 1, TexCoord = 2;

        /// <summary>An effect parameter: MonoGame's class and type numbers, array length (0: none) and byte offset
        /// in the effect's one constant buffer (-1: not in it).</summary>
        record Param(string Name, byte Class, byte Type, int Rows, int Columns, int Elements, int Offset);

        /// <summary>A shader: its stage, GLSL file, whether it reads the constant buffer, the texture parameter its
        /// sampler ps_s0 reads (-1: none) and its attributes as name, vertex element usage and usage index.</summary>
        record Shader(bool Vertex, string File, bool Buffer, int Texture, (string, byte, byte)[] Attributes);

        /// <summary>Writes both effects under root.</summary>
        public static void Write(string root)
        {
            string src = Path.Combine(root, "..", "ContentSource", "Shaders");
            var none = new (string, byte, byte)[0];

            // Vertex constants, vec4 rows: 0-3 Pview, 4-7 Pprojection, 8 times, 9-11 start/middle/end
            // (scale, alpha, rotation), 12 random extras, 13-15 colours.
            Param[] particles =
            {
                new("Ptexture", Object, Texture2D, 0, 0, 0, -1),
                new("Pview", Matrix, Single, 4, 4, 0, 0), new("Pprojection", Matrix, Single, 4, 4, 0, 64),
                F("PcurrentTime", 128), F("PstartTime", 132), F("PmiddleTime", 136), F("PendTime", 140),
                F("PstartScale", 144), F("PstartAlpha", 148), F("PstartRotation", 152),
                F("PmiddleScale", 160), F("PmiddleAlpha", 164), F("PmiddleRotation", 168),
                F("PendScale", 176), F("PendAlpha", 180), F("PendRotation", 184),
                F("PRandomExtraScale", 192), F("PRandomExtraAlpha", 196), F("PRandomExtraRotation", 200),
                new("PstartColor", Vector, Single, 1, 3, 0, 208), new("PmiddleColor", Vector, Single, 1, 3, 0, 224),
                new("PendColor", Vector, Single, 1, 3, 0, 240),
            };
            Shader[] particleShaders =
            {
                new(true, "particles.vert", true, -1, new (string, byte, byte)[]
                {
                    ("vs_v0", Position, 0), ("vs_v1", Position, 1), ("vs_v2", TexCoord, 2), ("vs_v3", TexCoord, 0),
                    ("vs_v4", Color, 0), ("vs_v5", TexCoord, 1), ("vs_v6", TexCoord, 3),
                }),
                new(false, "particles.frag", false, 0, none),
            };
            Pack(Path.Combine(root, "Shaders", "particles.xnb"), src, "vs_uniforms_vec4", 256, particles,
                particleShaders, ("Normal", 0, 1));

            // Pixel constants, vec4 rows: 0-14 SampleWeights, 15-29 SampleOffsets, 30 Vertical.
            Param[] bloom =
            {
                new("SampleWeights", Scalar, Single, 1, 1, 15, 0), new("SampleOffsets", Vector, Single, 1, 2, 15, 240),
                new("Vertical", Scalar, Bool, 1, 1, 0, 480), new("Texture", Object, Texture2D, 0, 0, 0, -1),
            };
            Shader[] bloomShaders =
            {
                new(false, "bloom-threshold.frag", false, 3, none), new(false, "bloom-blur.frag", true, 3, none),
            };
            Pack(Path.Combine(root, "Shaders", "bloom.xnb"), src, "ps_uniforms_vec4", 496, bloom, bloomShaders,
                ("Threshold", -1, 0), ("Blur", -1, 1));
        }

        static Param F(string name, int offset)
        {
            return new Param(name, Scalar, Single, 1, 1, 0, offset);
        }

        /// <summary>Writes one effect: a constant buffer, the shaders, the parameters, then one technique of one pass
        /// per (name, vertex shader, pixel shader) given (-1: none, so SpriteBatch's vertex shader stays).</summary>
        static void Pack(string path, string src, string buffer, int size, Param[] ps, Shader[] shaders,
            params (string, int, int)[] techniques)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            int inBuffer = System.Array.FindAll(ps, p => p.Offset >= 0).Length;
            w.Write(1);
            w.Write(buffer);
            w.Write((short)size);
            w.Write(inBuffer);
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].Offset >= 0)
                {
                    w.Write(i);
                    w.Write((ushort)ps[i].Offset);
                }
            }

            w.Write(shaders.Length);
            foreach (Shader s in shaders)
            {
                byte[] code = Encoding.ASCII.GetBytes(File.ReadAllText(Path.Combine(src, s.File)));
                w.Write(s.Vertex);
                w.Write(code.Length);
                w.Write(code);
                w.Write((byte)(s.Texture < 0 ? 0 : 1));
                if (s.Texture >= 0)
                {
                    w.Write(new byte[] { 0, 0, 0, 0 }); // 2D, texture slot 0, sampler slot 0, no sampler state
                    w.Write("ps_s0");
                    w.Write((byte)s.Texture);
                }
                w.Write(s.Buffer ? new byte[] { 1, 0 } : new byte[] { 0 });
                w.Write((byte)s.Attributes.Length);
                foreach ((string name, byte usage, byte index) in s.Attributes)
                {
                    w.Write(name);
                    w.Write(usage);
                    w.Write(index);
                    w.Write((short)0);
                }
            }

            WriteParams(w, ps);
            w.Write(techniques.Length);
            foreach ((string name, int vertex, int pixel) in techniques)
            {
                w.Write(name);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(vertex);
                w.Write(pixel);
                w.Write(new byte[3]); // no blend, depth or rasterizer state
            }
            w.Write(Encoding.ASCII.GetBytes("MGFX"));

            byte[] effect = body.ToArray();
            uint key = 2166136261;
            foreach (byte b in effect)
            {
                key = (key ^ b) * 16777619;
            }
            Xnb.Write(path, new[] { "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework" }, 0, x =>
            {
                x.Write7BitEncodedInt(1);
                x.Write(10 + effect.Length);
                x.Write(Encoding.ASCII.GetBytes("MGFX"));
                x.Write(new byte[] { 10, 0 }); // format version, OpenGL profile
                x.Write(key);
                x.Write(effect);
            });
        }

        /// <summary>Writes parameters as MonoGame's Effect reads them; numbers start at zero.</summary>
        static void WriteParams(BinaryWriter w, Param[] ps)
        {
            w.Write(ps.Length);
            foreach (Param p in ps)
            {
                w.Write(p.Class);
                w.Write(p.Type);
                w.Write(p.Name);
                w.Write("");
                w.Write(0);
                w.Write((byte)p.Rows);
                w.Write((byte)p.Columns);
                Param[] elements = new Param[p.Elements];
                System.Array.Fill(elements, p with { Name = "", Elements = 0 });
                WriteParams(w, elements);
                w.Write(0);
                if (p.Elements == 0 && p.Type != Texture2D)
                {
                    w.Write(new byte[4 * p.Rows * p.Columns]);
                }
            }
        }
    }
}
