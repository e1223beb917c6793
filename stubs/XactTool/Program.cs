/*
 * Stands in for the XACT tool (Windows only). Reads a plain list file and writes the three files
 * MonoGame's AudioEngine / WaveBank / SoundBank readers parse: global settings (.xgs, format 42)
 * with the categories, an in-memory wave bank (.xwb, version 46) holding one 0.1 s silent 16-bit
 * mono 22050 Hz PCM wave per cue, and a sound bank (.xsb, format 43) with one simple cue per wave.
 *
 * Usage: XactTool <list file> <output dir>
 * List file, one entry a line ('#' starts a comment):
 *   settings <name>        -> <name>.xgs
 *   wavebank <name>        -> <name>.xwb (also the bank name the sound bank refers to)
 *   soundbank <name>       -> <name>.xsb
 *   category <name>        extra category; XACT's own Global and Default always come first
 *   cue <name> <category>  a cue playing its own silent wave, in that category
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace XactTool
{
    public static class Program
    {
        const int SampleRate = 22050;
        const int WaveBytes = SampleRate / 10 * 2;
        const byte ZeroDecibels = 0xB4;
        const uint None = 0xFFFFFFFF;

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: XactTool <list file> <output dir>");
                return 1;
            }
            string settings = null, waveBank = null, soundBank = null;
            var categories = new List<string> { "Global", "Default" };
            var cues = new List<string>();
            var cueCategories = new List<int>();
            foreach (string raw in File.ReadAllLines(args[0]))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                    continue;
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f[0] == "settings" && f.Length == 2)
                    settings = f[1];
                else if (f[0] == "wavebank" && f.Length == 2)
                    waveBank = f[1];
                else if (f[0] == "soundbank" && f.Length == 2)
                    soundBank = f[1];
                else if (f[0] == "category" && f.Length == 2)
                {
                    if (!categories.Contains(f[1]))
                        categories.Add(f[1]);
                }
                else if (f[0] == "cue" && f.Length == 3 && !cues.Contains(f[1]) && categories.Contains(f[2]))
                {
                    cues.Add(f[1]);
                    cueCategories.Add(categories.IndexOf(f[2]));
                }
                else
                    throw new InvalidDataException("bad line (unknown keyword, duplicate cue or undeclared category): " + raw);
            }
            if (settings == null || waveBank == null || soundBank == null || cues.Count == 0)
                throw new InvalidDataException("list needs settings, wavebank, soundbank and at least one cue");
            Directory.CreateDirectory(args[1]);
            File.WriteAllBytes(Path.Combine(args[1], settings + ".xgs"), WriteSettings(categories));
            File.WriteAllBytes(Path.Combine(args[1], waveBank + ".xwb"), WriteWaveBank(waveBank, cues.Count));
            File.WriteAllBytes(Path.Combine(args[1], soundBank + ".xsb"), WriteSoundBank(soundBank, waveBank, cues, cueCategories));
            return 0;
        }

        static void Patch(BinaryWriter w, long at, uint value)
        {
            long end = w.BaseStream.Position;
            w.Seek((int)at, SeekOrigin.Begin);
            w.Write(value);
            w.Seek((int)end, SeekOrigin.Begin);
        }

        static void WriteFixed(BinaryWriter w, string s, int length)
        {
            byte[] b = new byte[length];
            Encoding.ASCII.GetBytes(s, 0, Math.Min(s.Length, length - 1), b, 0);
            w.Write(b);
        }

        static void WriteHeaderStart(BinaryWriter w, string magic, ushort version)
        {
            w.Write(Encoding.ASCII.GetBytes(magic));
            w.Write(version);         // tool version
            w.Write(version);         // format version
            w.Write((ushort)0);       // crc (not checked)
            w.Write(0L);               // timestamp (left 0 for reproducible output)
            w.Write((byte)1);         // platform
        }

        // AudioEngine: header, category records, category names; no variables, RPC curves or DSP.
        static byte[] WriteSettings(List<string> categories)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            WriteHeaderStart(w, "XGSF", 42);
            w.Write((ushort)categories.Count);
            w.Write((ushort)0);       // variables
            w.Write((ushort)0x16);
            w.Write((ushort)0x16);
            w.Write((ushort)0);       // RPC curves
            w.Write((ushort)0);       // DSP presets
            w.Write((ushort)0);       // DSP parameters
            long offsets = ms.Position;
            for (int i = 0; i < 11; i++)
                w.Write(None);        // cats, vars, ?, cat name index, ?, var name index, cat names, var names, rpc, dsp presets, dsp params
            Patch(w, offsets, (uint)ms.Position);
            for (int i = 0; i < categories.Count; i++)
            {
                w.Write((byte)0xFF);  // no instance limit
                w.Write((ushort)0);   // fade in ms
                w.Write((ushort)0);   // fade out ms
                w.Write((byte)0);     // instance behaviour / crossfade
                w.Write(i == 0 ? (ushort)0xFFFF : (ushort)0); // parent: Global
                w.Write(ZeroDecibels);
                w.Write((byte)2);     // public
            }
            Patch(w, offsets + 4, (uint)ms.Position);   // variables (none)
            Patch(w, offsets + 24, (uint)ms.Position);  // category names
            foreach (string name in categories)
            {
                w.Write(Encoding.ASCII.GetBytes(name));
                w.Write((byte)0);
            }
            Patch(w, offsets + 28, (uint)ms.Position);  // variable names (none)
            return ms.ToArray();
        }

        // WaveBank: header with 5 segments (bank data, entry metadata, seek tables, names, wave data).
        static byte[] WriteWaveBank(string bankName, int count)
        {
            int stride = (WaveBytes + 3) & ~3;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("WBND"));
            w.Write(46);              // version
            w.Write(44);              // header version
            long segments = ms.Position;
            w.Write(new byte[5 * 8]);
            long bankData = ms.Position;
            w.Write(0);               // flags: in-memory, no names, not compact
            w.Write(count);
            WriteFixed(w, bankName, 64);
            w.Write(24);              // entry metadata size
            w.Write(0);               // entry name size
            w.Write(4);               // alignment
            w.Write(0);               // compact format (unused)
            w.Write(0L);               // timestamp (left 0 for reproducible output)
            long metadata = ms.Position;
            int format = 0 | (1 << 2) | (SampleRate << 5) | (2 << 23) | (1 << 31); // PCM, mono, 22050 Hz, align 2, 16-bit
            for (int i = 0; i < count; i++)
            {
                w.Write((WaveBytes / 2) << 4); // duration in samples, flags 0
                w.Write(format);
                w.Write(i * stride);           // offset within the wave data segment
                w.Write(WaveBytes);
                w.Write(0);                    // loop start
                w.Write(0);                    // loop length
            }
            long data = ms.Position;
            w.Write(new byte[count * stride]);
            long[] bounds = { bankData, metadata, data, data, data, ms.Position };
            for (int i = 0; i < 5; i++)
            {
                Patch(w, segments + i * 8, (uint)bounds[i]);
                Patch(w, segments + i * 8 + 4, (uint)(bounds[i + 1] - bounds[i]));
            }
            return ms.ToArray();
        }

        // SoundBank: header, wave bank name, simple cues, one simple sound per cue, cue names.
        static byte[] WriteSoundBank(string bankName, string waveBank, List<string> cues, List<int> categories)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            WriteHeaderStart(w, "SDBK", 43);
            w.Write((ushort)cues.Count); // simple cues
            w.Write((ushort)0);          // complex cues
            w.Write((ushort)0);
            w.Write((ushort)cues.Count); // total cues
            w.Write((byte)1);            // wave banks
            w.Write((ushort)cues.Count); // sounds
            long nameLength = ms.Position;
            w.Write((ushort)0);          // cue name table length
            w.Write((ushort)0);
            long offsets = ms.Position;
            for (int i = 0; i < 10; i++)
                w.Write(None);           // simple, complex, names, ?, variations, ?, wave bank names, name hash, hash values, sounds
            WriteFixed(w, bankName, 64);
            Patch(w, offsets + 24, (uint)ms.Position);
            WriteFixed(w, waveBank, 64);
            Patch(w, offsets, (uint)ms.Position);
            long sounds = ms.Position + cues.Count * 5;
            for (int i = 0; i < cues.Count; i++)
            {
                w.Write((byte)0);        // flags
                w.Write((uint)(sounds + i * 12));
            }
            Patch(w, offsets + 36, (uint)ms.Position);
            for (int i = 0; i < cues.Count; i++)
            {
                w.Write((byte)0);        // flags: simple sound, no RPC, no DSP
                w.Write((ushort)categories[i]);
                w.Write(ZeroDecibels);
                w.Write((short)0);       // pitch
                w.Write((byte)0);        // priority
                w.Write((ushort)0);      // filter
                w.Write((ushort)i);      // track (wave) index
                w.Write((byte)0);        // wave bank index
            }
            long names = ms.Position;
            Patch(w, offsets + 8, (uint)names);
            foreach (string name in cues)
            {
                w.Write(Encoding.ASCII.GetBytes(name));
                w.Write((byte)0);
            }
            long end = ms.Position;
            w.Seek((int)nameLength, SeekOrigin.Begin);
            w.Write((ushort)(end - names));
            return ms.ToArray();
        }
    }
}
