/*
 * Loads the shipped native-graphs data once and steps named effect graphs directly, without the
 * game host. Graph builds a NativeGraph and sets one control point per given position, each a
 * Frame with fixed axes. Tests call Step with a 1/120 second slice and inspect the particles. The
 * tracer test also draws through NativeGraphRenderer into Graphics.Draws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Wish.Lash;
using Wish.Lash.Native;
using Xunit;

namespace Lash.Tests {
/// <summary>
/// The effect graphs as shipped, stepped and drawn directly.
/// </summary>
public class NativeTests {
 static string Plugin(string name) => Path.Combine(Path.GetDirectoryName(typeof(LashPlugin).Assembly.Location), name);
 /// <summary>
 /// Loaded in the type initializer, so a missing or bad file makes every test in the class fail.
 /// </summary>
 static readonly Data Graphs = Data.Load(Plugin("native-graphs.bytes"));
 static readonly V3 Origin = new V3(100, 50, 0);
 /// <summary>
 /// Forward is +X, left is +Y and up is +Z, matching the Z gravity checked below.
 /// </summary>
 static Frame At(V3 p) => new Frame { Position = p, Forward = new V3(1, 0, 0), Left = new V3(0, 1, 0), Up = new V3(0, 0, 1) };
 static NativeGraph Graph(string name, params V3[] points) {
  var g = new NativeGraph(Graphs, name, 7); for (int i = 0; i < points.Length; i++) g.SetControlPoint(i, At(points[i])); return g;
 }

 [Fact] public void DataReadsNestedValuesAndNamesMissingKeys() {
  // A comment line, two nested blocks and a quoted value with a space.
  var path = Path.GetTempFileName(); File.WriteAllText(path, "# c\nouter {\n inner { a 1.5 b \"two words\" }\n}\n");
  try {
   var d = Data.Load(path); Assert.Equal(1.5f, d["outer"]["inner"].F("a", 0)); Assert.Equal("two words", d["outer"]["inner"].S("b", null));
   Assert.Equal("x", d["outer"].S("missing", "x"));
   // The thrown message must quote the missing key.
   Assert.Contains("'nope'", Assert.Throws<KeyNotFoundException>(() => d["outer"]["nope"]).Message);
  } finally { File.Delete(path); }
 }

 [Fact] public void BurstMovesByVelocityAndGravityThenFinishes() {
  var g = Graph("particles/weapon_fx/lash/lash_muzzle_flash.vpcf", Origin); const float dt = 1f / 120;
  g.Step(dt, Origin); var p = g.Simulation.Particles; Assert.Equal(7, p.Count);
  // A particle with gravity is followed for one more step.
  var spark = p.First(x => x.Gravity > 0); V3 v = spark.Velocity, at = spark.Position;
  g.Step(dt, Origin);
  // Velocity falls by gravity times dt, and position advances by the updated velocity: with
  // gravity 800, Z velocity drops by about 6.67 per step.
  Assert.Equal(v.Z - spark.Gravity * dt, spark.Velocity.Z, 3); Assert.Equal(at.X + spark.Velocity.X * dt, spark.Position.X, 3);
  Assert.False(g.Finished); g.Stop();
  // After Stop the graph gets at most 60 steps, half a second, to finish.
  for (int i = 0; i < 60 && !g.Finished; i++) g.Step(dt, Origin);
  Assert.True(g.Finished);
 }

 /// <summary>
 /// The second control point (r, r, 0) sets the ring. Each particle must lie within .5 of radius r
 /// on the XY plane from the origin, or within .5 of the center, and at least one must be on the
 /// ring.
 /// </summary>
 [Fact] public void ImpactRingRadiusFollowsItsParameterPoint() {
  foreach (var r in new[] { 100f, 236.22047f }) {
   var g = Graph("particles/abilities/lash/final_strike_impact.vpcf", Origin, new V3(r, r, 0)); g.Step(1f / 120, Origin);
   Assert.Contains(g.Simulation.Particles, x => Math.Abs(Flat(x.Position - Origin) - r) < .5f);
   Assert.All(g.Simulation.Particles, x => Assert.True(Math.Abs(Flat(x.Position - Origin) - r) < .5f || Flat(x.Position - Origin) < .5f));
  }
 }
 /// <summary>
 /// Length on the XY plane, ignoring Z.
 /// </summary>
 static float Flat(V3 v) => (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);

 [Fact] public void TracerLiesBetweenItsPointsAndDrawsAQuadEach() {
  var end = new V3(900, 50, 0); var g = Graph("particles/weapon_fx/lash/lash_tracer.vpcf", Origin, end, new V3(), new V3(1, 1, 1));
  for (int i = 0; i < 10; i++) g.Step(1f / 120, Origin);
  Assert.NotEmpty(g.Simulation.Particles);
  // Tracer particles must stay between X 100 and 900 and on Y 50, the line between the first two
  // points.
  Assert.All(g.Simulation.Particles, x => { Assert.InRange(x.Position.X, 100 - .01f, 900 + .01f); Assert.Equal(50, x.Position.Y, 2); });
  NativeAssets.Materials = Data.Load(Plugin("native-materials.bytes"));
  var camera = new GameObject("camera").AddComponent<Camera>(); var root = new GameObject("effect").transform;
  var renderer = new NativeGraphRenderer(g, new Shader(), new NativeTextureCatalog(Plugin("native-textures")), root, .0254f, false);
  // Draws is cleared so Assert.Single sees only this renderer's draw, one mesh with four vertices
  // per particle.
  Graphics.Draws.Clear(); renderer.Draw(camera);
  var draw = Assert.Single(Graphics.Draws); Assert.Equal(4 * g.Simulation.Particles.Count, draw.mesh.vertices.Length); Assert.Equal("Lash lash_tracer", draw.mesh.name);
  renderer.Dispose();
 }
}
}
