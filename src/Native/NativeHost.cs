using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace Wish.Lash.Native {
/// <summary>
/// Unity (x right, y up, z forward, metres) to graph space (x forward, y left, z up, in units).
/// </summary>
static class GraphSpace {
 internal static V3 Of(Vector3 v, float unit) => new V3(v.z, -v.x, v.y) / unit;
 internal static Frame Of(Transform t, float unit) => new Frame { Position = Of(t.position, unit), Forward = Of(t.forward, 1), Left = Of(-t.right, 1), Up = Of(t.up, 1) };
}
/// <summary>
/// Samples a body's model for the graphs: its bones, its hurt boxes and points on them.
/// </summary>
public sealed class NativeHostModelSampler {
 readonly CharacterBody body; readonly float unit;
 public NativeHostModelSampler(CharacterBody body, float unit) { this.body = body; this.unit = unit; }
 /// <summary>
 /// The named transform in the body's model; without one, the body's core with the body's axes.
 /// </summary>
 public Frame Bone(string name) {
  var model = body.modelLocator ? body.modelLocator.modelTransform : null; if (model) foreach (var t in model.GetComponentsInChildren<Transform>(true)) if (t.name == name) return GraphSpace.Of(t, unit);
  var core = GraphSpace.Of(body.transform, unit); core.Position = GraphSpace.Of(body.corePosition, unit); return core;
 }
 /// <summary>
 /// The model's hurt boxes as the world boxes of their colliders.
 /// </summary>
 public List<NativeBox> Hitboxes() {
  var boxes = new List<NativeBox>(); var group = body.hurtBoxGroup; if (!group || group.hurtBoxes == null) return boxes;
  foreach (var h in group.hurtBoxes) {
   if (!h || !h.collider) continue; var b = h.collider.bounds;
   boxes.Add(new NativeBox { Frame = new Frame { Position = GraphSpace.Of(b.center, unit), Forward = new V3(1, 0, 0), Left = new V3(0, 1, 0), Up = new V3(0, 0, 1) }, Size = new V3(b.size.z, b.size.x, b.size.y) / unit });
  }
  return boxes;
 }
 /// <summary>
 /// A random point on a face of a random hurt box; the core when there are none.
 /// </summary>
 public V3 Skin(System.Random random) {
  var boxes = Hitboxes(); if (boxes.Count == 0) return GraphSpace.Of(body.corePosition, unit);
  var b = boxes[random.Next(boxes.Count)]; int face = random.Next(6); var p = new float[3];
  for (int i = 0; i < 3; i++) p[i] = i == face % 3 ? (face < 3 ? -.5f : .5f) : (float)random.NextDouble() - .5f;
  return b.Frame.Position + b.Frame.Forward * (p[0] * b.Size.X) + b.Frame.Left * (p[1] * b.Size.Y) + b.Frame.Up * (p[2] * b.Size.Z);
 }
}
/// <summary>
/// Reads the current world frames of the bones under a visual model, by bone name.
/// </summary>
public sealed class NativeSnapshotSkinner {
 readonly Dictionary<string, Transform> bones = new Dictionary<string, Transform>(); readonly float unit;
 public NativeSnapshotSkinner(Transform visualRoot, float unit) { this.unit = unit; foreach (var t in visualRoot.GetComponentsInChildren<Transform>(true)) if (!bones.ContainsKey(t.name)) bones.Add(t.name, t); }
 public Frame BoneFrame(string name) { if (!bones.TryGetValue(name, out var t) || !t) throw new KeyNotFoundException("Lash bone " + name + " missing"); return GraphSpace.Of(t, unit); }
}
}
