/*
 * Writes tiny binary files into a temporary folder and feeds them to the motion, model and whip
 * loaders to check each refusal. Write creates any subfolder a name needs and returns the path.
 * Floats and Clip lay down repeated field layouts, and Model prefixes one node before the meshes a
 * test writes.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Wish.Lash;
using Xunit;

namespace Lash.Tests {
/// <summary>
/// The binary loaders' error paths, on small files the test writes.
/// </summary>
public class LoaderTests : IDisposable {
 /// <summary>
 /// xUnit builds a new instance for each test, so each test gets its own folder, deleted in
 /// Dispose.
 /// </summary>
 readonly string dir = Directory.CreateTempSubdirectory("lash").FullName;
 public void Dispose() => Directory.Delete(dir, true);
 string Write(string name, Action<BinaryWriter> body) { var path = Path.Combine(dir, name); Directory.CreateDirectory(Path.GetDirectoryName(path)); using (var w = new BinaryWriter(File.Create(path))) body(w); return path; }
 static void Floats(BinaryWriter w, params float[] values) { foreach (var v in values) w.Write(v); }
 /// <summary>
 /// One clip: its name, the float 1, the count 2, then twenty zero floats.
 /// </summary>
 static void Clip(BinaryWriter w, string name) { w.Write(name); w.Write(1f); w.Write(2); Floats(w, new float[20]); }

 /// <summary>
 /// After a good one-bone, one-clip bank loads, a file with a different header must throw and leave
 /// the good bank's bones and clips in place. A bank listing idle twice must throw
 /// ArgumentException.
 /// </summary>
 [Fact] public void MotionBankKeepsOldBankOnBadHeaderAndFailsOnDuplicateClip() {
  LashMotionBank.Load(Write("good.bin", w => { w.Write(Encoding.ASCII.GetBytes("VICMOT01")); w.Write(1); w.Write("root"); w.Write(1); Clip(w, "idle"); }));
  Assert.Throws<InvalidDataException>(() => LashMotionBank.Load(Write("bad.bin", w => { w.Write(Encoding.ASCII.GetBytes("VICMOT02")); w.Write(1); w.Write("other"); })));
  Assert.Equal(new[] { "root" }, LashMotionBank.Bones); Assert.True(LashMotionBank.Clips.ContainsKey("idle"));
  Assert.Throws<ArgumentException>(() => LashMotionBank.Load(Write("twice.bin", w => { w.Write(Encoding.ASCII.GetBytes("VICMOT01")); w.Write(1); w.Write("root"); w.Write(2); Clip(w, "idle"); Clip(w, "idle"); })));
 }

 /// <summary>
 /// One node (parent given), then the meshes the callback writes.
 /// </summary>
 string Model(int parent, Action<BinaryWriter> meshes) => Write("model.bin", w => {
  // Header, node count 1, name, parent index, then ten floats; the tests pass parent -1 to be
  // accepted and 0 to be refused.
  w.Write(Encoding.ASCII.GetBytes("DLKMOD01")); w.Write(1); w.Write("root"); w.Write(parent); Floats(w, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1); meshes(w); });
 /// <summary>
 /// Returns null for every material, so loading needs no textures.
 /// </summary>
 static Material Material(string name, string texture) => null;

 /// <summary>
 /// Parent 0 makes the node its own parent. The one-mesh file ending in 5 is refused as a bad bone.
 /// A stray byte after a zero mesh count is trailing data. Zero meshes with parent -1 must load.
 /// </summary>
 [Fact] public void ModelRefusesSelfParentBadBoneAndTrailingBytes() {
  Assert.Equal("Invalid Lash node parent", Assert.Throws<InvalidDataException>(() => LashModel.Load(Model(0, w => w.Write(0)), Material)).Message);
  Assert.Equal("Invalid Lash bone", Assert.Throws<InvalidDataException>(() => LashModel.Load(Model(-1, w => { w.Write(1); w.Write("body"); w.Write("body.png"); w.Write(0); w.Write(1); w.Write(5); }), Material)).Message);
  Assert.Equal("Trailing Lash model data", Assert.Throws<InvalidDataException>(() => LashModel.Load(Model(-1, w => { w.Write(0); w.Write((byte)0); }), Material)).Message);
  Assert.NotNull(LashModel.Load(Model(-1, w => w.Write(0)), Material));
 }

 [Fact] public void WhipRefusesPathWithOtherFrameCount() {
  // Both files sit under flog-whip so loading the folder finds them; the path file's counts differ
  // from the animation's.
  Write("flog-whip/whip-animation.bin", w => { w.Write(Encoding.ASCII.GetBytes("LWHIP001")); w.Write(3); w.Write(3); w.Write(2); w.Write(.45f); Floats(w, new float[6]); w.Write(0); w.Write(1); w.Write(2); Floats(w, new float[36]); });
  Write("flog-whip/whip-path.bin", w => { w.Write(Encoding.ASCII.GetBytes("LWPTH001")); w.Write(3); w.Write(2); Floats(w, new float[18]); });
  Assert.Equal("Whip path bounds", Assert.Throws<InvalidDataException>(() => LashWhipAssets.Load(dir, null)).Message);
 }
}
}
