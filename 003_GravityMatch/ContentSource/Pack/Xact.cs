using System;
using System.IO;
using System.Text;

namespace GravityMatch.ContentPack
{
    /// <summary>
    /// Writes the XACT project as MonoGame 3.8.3's readers read it: settings (.xgs), an in-memory wave bank (.xwb)
    /// and a sound bank (.xsb). Each cue plays one placeholder sine tone of its own pitch; the music cues loop.
    /// </summary>
    static class Xact
    {
        const int Rate = 22050;
        static readonly string[] Music = { "intro_theme", "menu_theme", "battle_theme" };
        static readonly string[] Effects =
        {
            "ambient", "damagehull", "exitgame", "explosion", "gameover", "gwspawn", "lasermk1", "lasermk2",
            "lasermk3", "menuaction", "menuback", "menuselect", "one_kills", "two_kills", "three_kills", "pause",
            "pickup", "shieldhit", "spawn", "spawntimer", "steroidhit"
        };

        /// <summary>
        /// Writes Sounds/SoundProject.xgs, "Sounds/Wave Bank.xwb" and "Sounds/Sound Bank.xsb" under root.
        /// Cue i (music first, then effects, in the order above) is a tone of 300 + 50 i Hz.
        /// </summary>
        public static void Write(string root)
        {
            string dir = Path.Combine(root, "Sounds");
            Directory.CreateDirectory(dir);
            string[] cues = new string[Music.Length + Effects.Length];
            Music.CopyTo(cues, 0);
            Effects.CopyTo(cues, Music.Length);
            uint[] curves = WriteSettings(Path.Combine(dir, "SoundProject.xgs"));
            WriteWaveBank(Path.Combine(dir, "Wave Bank.xwb"), cues.Length);
            WriteSoundBank(Path.Combine(dir, "Sound Bank.xsb"), cues, curves);
        }

        /// <summary>
        /// Categories Default (0) and Music (1); cue variables Distance and OrientationAngle (set by Cue.Apply3D)
        /// and Pitch; curves Distance to volume and Pitch to pitch. Returns the curves' offsets in the file.
        /// </summary>
        static uint[] WriteSettings(string path)
        {
            BinaryWriter w = Header(0x46534758u, 42, 3);
            Shorts(w, 2, 3, 0x16, 0x16, 2, 0, 0);
            w.Write(new byte[44]);

            uint cats = Here(w);
            foreach (byte visibility in new byte[] { 2, 3 })
            {
                // no instance limit, no fades, 0 dB, public (Music also background music)
                w.Write(new byte[] { 0xff, 0, 0, 0, 0, 0, 0, 0, 0xb4, visibility });
            }
            uint vars = Here(w);

            // flags: 1 public, 4 cue instance (not global), 8 reserved; then initial, min and max values
            Variable(w, 0x0d, 0, 0, 1e6f);
            Variable(w, 0x0d, 0, 0, 180);
            Variable(w, 0x05, 0, -1, 1);
            uint catNames = Here(w);
            w.Write(Encoding.ASCII.GetBytes("Default\0Music\0"));
            uint varNames = Here(w);
            w.Write(Encoding.ASCII.GetBytes("Distance\0OrientationAngle\0Pitch\0"));
            uint rpc = Here(w);

            // Distance 0..200: 0 dB, falling to -24 dB at 2000 (volume in dB/100)
            uint distance = Here(w);
            Curve(w, 0, 0, 200, 0, 2000, -2400);

            // Pitch -1..1 to -1..+1 octave (pitch in 1/1000 octave)
            uint pitch = Here(w);
            Curve(w, 2, 1, -1, -1000, 1, 1000);

            Save(w, path, 33, cats, vars, 0, 0, 0, 0, catNames, varNames, rpc, 0, 0);
            return new uint[] { distance, pitch };
        }

        /// <summary>
        /// Version 46 bank "Wave Bank", not compact, 24-byte entries; 16-bit mono PCM at 22050 Hz.
        /// Music waves last 3 s, effects 0.25 s.
        /// </summary>
        static void WriteWaveBank(string path, int count)
        {
            MemoryStream data = new MemoryStream();
            int[] offsets = new int[count + 1];
            for (int i = 0; i < count; i++)
            {
                byte[] tone = Tone(300 + 50 * i, i < Music.Length ? 3 : 0.25);
                data.Write(tone);
                offsets[i + 1] = (int)data.Length;
            }
            int meta = 52 + 96, play = meta + 24 * count;

            BinaryWriter w = new BinaryWriter(new MemoryStream());
            w.Write(Encoding.ASCII.GetBytes("WBND"));
            Ints(w, 46, 44, 52, 96, meta, 24 * count, 0, 0, 0, 0, play, (int)data.Length);
            Ints(w, 0, count);
            w.Write(Name("Wave Bank"));
            Ints(w, 24, 0, 4, 0, 0, 0);
            int format = unchecked((int)(1u << 2 | (uint)Rate << 5 | 2u << 23 | 1u << 31));
            for (int i = 0; i < count; i++)
            {
                int length = offsets[i + 1] - offsets[i];
                Ints(w, length / 2 << 4, format, offsets[i], length, 0, 0);
            }
            w.Write(data.ToArray());
            Save(w, path, 0);
        }

        /// <summary>
        /// Simple cues only, one sound each. An effect is a simple sound (category Default) with both curves;
        /// a music cue is a complex sound (category Music) whose one clip plays its wave with loop count 255 (forever).
        /// </summary>
        static void WriteSoundBank(string path, string[] cues, uint[] curves)
        {
            byte[] names = Encoding.ASCII.GetBytes(string.Join("\0", cues) + "\0");
            BinaryWriter w = Header(0x4B424453u, 43, 1);
            Shorts(w, cues.Length, 0, 0, cues.Length);
            w.Write((byte)1);
            Shorts(w, cues.Length, names.Length, 0);
            w.Write(new byte[40]);

            uint bankNames = Here(w);
            w.Write(Name("Wave Bank"));
            uint cueNames = Here(w);
            w.Write(names);
            uint sounds = Here(w);
            uint[] soundAt = new uint[cues.Length];
            for (int i = 0; i < cues.Length; i++)
            {
                soundAt[i] = Here(w);
                bool music = i < Music.Length;
                // flags (complex, or with RPC curves), category, volume 0 dB, pitch, priority, filter
                w.Write(new byte[] { (byte)(music ? 0x01 : 0x02), (byte)(music ? 1 : 0), 0, 0xb4, 0, 0, 0, 0, 0 });
                if (music)
                {
                    // one clip at 0 dB whose events follow it: a play-wave event at time 0 on wave i, bank 0, loop 255
                    w.Write(new byte[] { 1, 0xb4 });
                    w.Write(Here(w) + 8);
                    Shorts(w, 0, 0);
                    w.Write((byte)1);
                    w.Write(1u);
                    Shorts(w, 0, 0, i);
                    w.Write(new byte[] { 0, 255, 0, 0, 0, 0 });
                }
                else
                {
                    // wave i of bank 0, then the curves: length of this part, count, their offsets in the settings
                    Shorts(w, i);
                    w.Write((byte)0);
                    Shorts(w, 11);
                    w.Write((byte)2);
                    w.Write(curves[0]);
                    w.Write(curves[1]);
                }
            }
            uint simpleCues = Here(w);
            foreach (uint offset in soundAt)
            {
                w.Write((byte)0);
                w.Write(offset);
            }

            Save(w, path, 34, simpleCues, 0, cueNames, 0, 0, 0, bankNames, 0, 0, sounds);
        }

        /// <summary>
        /// A sine of the given frequency at about -9 dBFS, 16-bit mono, with 10 ms fades at both ends.
        /// </summary>
        static byte[] Tone(double hz, double seconds)
        {
            int n = (int)(Rate * seconds), fade = Rate / 100;
            byte[] data = new byte[n * 2];
            for (int i = 0; i < n; i++)
            {
                double gain = Math.Min(1.0, Math.Min(i, n - 1 - i) / (double)fade);
                short sample = (short)(12000 * gain * Math.Sin(2 * Math.PI * hz * i / Rate));
                BitConverter.TryWriteBytes(data.AsSpan(i * 2), sample);
            }
            return data;
        }

        /// <summary>
        /// Starts an XACT file: magic, tool version, format version, crc, time stamp, platform.
        /// </summary>
        static BinaryWriter Header(uint magic, int version, byte platform)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            w.Write(magic);
            Shorts(w, 0, version, 0);
            w.Write(0L);
            w.Write(platform);
            return w;
        }

        static void Variable(BinaryWriter w, byte flags, float init, float min, float max)
        {
            w.Write(flags);
            w.Write(init);
            w.Write(min);
            w.Write(max);
        }

        /// <summary>
        /// An RPC curve on variable (index in the settings' variables) for parameter, through linear points (x, y).
        /// </summary>
        static void Curve(BinaryWriter w, int variable, int parameter, params float[] points)
        {
            Shorts(w, variable);
            w.Write((byte)(points.Length / 2));
            Shorts(w, parameter);
            for (int i = 0; i < points.Length; i += 2)
            {
                w.Write(points[i]);
                w.Write(points[i + 1]);
                w.Write((byte)0);
            }
        }

        static byte[] Name(string name)
        {
            byte[] field = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(field, 0);
            return field;
        }

        static void Shorts(BinaryWriter w, params int[] values)
        {
            foreach (int value in values)
            {
                w.Write((ushort)value);
            }
        }

        static void Ints(BinaryWriter w, params int[] values)
        {
            foreach (int value in values)
            {
                w.Write(value);
            }
        }

        static uint Here(BinaryWriter w)
        {
            return (uint)w.BaseStream.Position;
        }

        /// <summary>
        /// Writes the offsets into the header's table at the given position, then the file.
        /// </summary>
        static void Save(BinaryWriter w, string path, long table, params uint[] offsets)
        {
            w.BaseStream.Position = table;
            foreach (uint offset in offsets)
            {
                w.Write(offset);
            }
            File.WriteAllBytes(path, ((MemoryStream)w.BaseStream).ToArray());
        }
    }
}
