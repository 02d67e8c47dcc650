/*
 * Loads a binary motion bank into the static Bones name table and Clips dictionary that LashMotion
 * samples. The file holds an 8-byte ASCII tag, an int32 bone count and that many length-prefixed
 * names. An int32 clip count follows, then per clip a name, a float duration, an int32 frame count
 * and frames × bones × 10 floats. Any bound or length mismatch throws.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Wish.Lash {
    internal static class LashMotionBank {
        internal static readonly Dictionary<string, LashClip> Clips = new Dictionary<string, LashClip>();
        internal static string[] Bones;

        internal static void Load(string file) {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file))) {
                if (Encoding.ASCII.GetString(reader.ReadBytes(8)) != "VICMOT01") throw new InvalidDataException("Lash motion header");
                int boneCount = reader.ReadInt32();
                if (boneCount < 1 || boneCount > 2048) throw new InvalidDataException("Lash bone count");
                string[] bones = new string[boneCount];
                for (int index = 0; index < boneCount; index++) bones[index] = reader.ReadString();
                int clipCount = reader.ReadInt32();
                if (clipCount < 1 || clipCount > 1024) throw new InvalidDataException("Lash clip count");
                // Bones and clips are replaced only after the header, bone table and clip count
                // parse, so these leave the previous bank intact, but a failure mid-clip leaves it
                // partly filled.
                Bones = bones;
                Clips.Clear();
                for (int index = 0; index < clipCount; index++) {
                    LashClip clip = new LashClip { Name = reader.ReadString(), Duration = reader.ReadSingle(), Frames = reader.ReadInt32() };
                    // A duration of zero is accepted; at least two frames are needed because Pose
                    // always interpolates between a frame and the next.
                    if (clip.Duration < 0f || clip.Frames < 2 || clip.Frames > 10000) throw new InvalidDataException("Lash clip bounds");
                    // At the bounds, 10000 × 2048 × 10 is 204,800,000 floats, which fits in an
                    // int.
                    clip.Values = new float[checked(clip.Frames * boneCount * 10)];
                    byte[] bytes = reader.ReadBytes(clip.Values.Length * 4);
                    // ReadBytes returns fewer bytes at end of stream, so a truncated file throws
                    // here instead of leaving zeros.
                    if (bytes.Length != clip.Values.Length * 4) throw new EndOfStreamException();
                    System.Buffer.BlockCopy(bytes, 0, clip.Values, 0, bytes.Length);
                    // A duplicate clip name makes Add throw.
                    Clips.Add(clip.Name, clip);
                }
            }
        }
    }
}
