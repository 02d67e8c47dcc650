using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Wish.Lash.Native {
/// <summary>
/// A point or direction in graph space: x forward, y left, z up, in graph units (inches).
/// </summary>
public struct V3 {
 public float X, Y, Z;
 public V3(float x, float y, float z) { X = x; Y = y; Z = z; }
 public static V3 operator +(V3 a, V3 b) => new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
 public static V3 operator -(V3 a, V3 b) => new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
 public static V3 operator *(V3 a, float s) => new V3(a.X * s, a.Y * s, a.Z * s);
 public static V3 operator /(V3 a, float s) => new V3(a.X / s, a.Y / s, a.Z / s);
 public static float Dot(V3 a, V3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
 public static V3 Cross(V3 a, V3 b) => new V3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
 public float Length => (float)Math.Sqrt(Dot(this, this));
 public V3 Normalized { get { float l = Length; return l > 1e-6f ? this / l : new V3(); } }
 public float this[int axis] => axis == 0 ? X : axis == 1 ? Y : Z;
}
/// <summary>
/// A position with its three unit axes, all in graph space.
/// </summary>
public struct Frame { public V3 Position, Forward, Left, Up; }
/// <summary>
/// A hit box: its centre and axes, and its full size along Forward, Left and Up.
/// </summary>
public struct NativeBox { public Frame Frame; public V3 Size; }
/// <summary>
/// What the host model offers the graph; a member left null makes its emitters start at their control point.
/// </summary>
public sealed class NativeContext { public Func<string, Frame> ModelBone, ModelAttachment; public Func<List<NativeBox>> ModelHitboxes; public Func<Random, V3> SkinPoint; }
/// <summary>
/// One live particle. Its colour, sizes, gravity, drag and fade are fixed when it is born.
/// </summary>
public sealed class Particle {
 public V3 Position, Velocity; public float Age, Life, StartSize, EndSize, R, G, B, A, Gravity, Drag, Fade; public bool Follow;
 float T => Life > 0 ? Math.Min(1, Age / Life) : 1;
 public float Size => StartSize + (EndSize - StartSize) * T;
 /// <summary>
 /// Full alpha until the last Fade part of its life, then linearly down to 0.
 /// </summary>
 public float Alpha => Fade > 0 ? A * Math.Min(1, (1 - T) / Fade) : A;
}
/// <summary>
/// The running state of a graph: the host context, the five control points and the live particles.
/// </summary>
public sealed class Simulation { public readonly NativeContext Context = new NativeContext(); public readonly Frame[] Points = new Frame[5]; public readonly List<Particle> Particles = new List<Particle>(); public float Time; }
/// <summary>
/// A number in a graph: a constant, or "pN.x|y|z", a component of control point N's position
/// (control points also carry plain parameters). Read when a particle is born.
/// </summary>
struct Param {
 float value; int point, axis;
 internal static Param Parse(Data node, string key, float fallback) {
  var s = node.S(key, null); if (s == null) return new Param { value = fallback, point = -1 };
  if (s.Length == 4 && s[0] == 'p' && s[1] >= '0' && s[1] <= '4' && s[2] == '.' && "xyz".IndexOf(s[3]) >= 0) return new Param { point = s[1] - '0', axis = "xyz".IndexOf(s[3]) };
  return new Param { value = float.Parse(s, CultureInfo.InvariantCulture), point = -1 };
 }
 internal float Get(Frame[] points) => point < 0 ? value : points[point].Position[axis];
}
/// <summary>
/// One emitter block of a graph, as read from native-graphs.bytes.
/// </summary>
sealed class Emitter {
 internal readonly Param Burst, Rate, Life, Size, EndSize, Alpha, Radius, Forward, Left, Up, Spread, Gravity, Drag;
 internal readonly string At, Name; internal readonly int Point, Tint; internal readonly float Time, Fade; internal readonly float[] Color; internal readonly bool Follow, Rated;
 internal float Pending;
 internal Emitter(Data e) {
  Burst = Param.Parse(e, "burst", 0); Rate = Param.Parse(e, "rate", 0); Rated = e.Has("rate"); Time = e.F("time", 0); Life = Param.Parse(e, "life", 1);
  Size = Param.Parse(e, "size", 4); EndSize = e.Has("size_end") ? Param.Parse(e, "size_end", 0) : Size; Color = e.Floats("color", 1, 1, 1); Alpha = Param.Parse(e, "alpha", 1); Fade = e.F("fade", 0);
  Tint = (int)e.F("tint", -1); Point = (int)e.F("point", 0); At = e.S("at", "point"); Name = e.S("bone", e.S("attachment", ""));
  if (Point < 0 || Point > 4 || Tint > 4 || Color.Length != 3) throw new InvalidDataException("Lash graph: bad point, tint or color");
  if (Array.IndexOf(new[] { "point", "line", "ring", "bone", "attachment", "hitbox", "skin" }, At) < 0) throw new InvalidDataException("Lash graph: unknown start '" + At + "'");
  Radius = Param.Parse(e, "radius", 0); Forward = Param.Parse(e, "forward", 0); Left = Param.Parse(e, "left", 0); Up = Param.Parse(e, "up", 0); Spread = Param.Parse(e, "spread", 0);
  Gravity = Param.Parse(e, "gravity", 0); Drag = Param.Parse(e, "drag", 0); Follow = e.F("follow", 0) != 0;
 }
 /// <summary>
 /// An emitter is over once stopped, after its time, or (with no rate) once its burst is out.
 /// </summary>
 internal bool Over(bool stopped, float now) => stopped || (Time > 0 && now >= Time) || (!Rated && now > 0);
}
/// <summary>
/// A particle effect graph: emitters that start particles at control points or on the host model,
/// then move (velocity, gravity along -z, drag), age and remove them.
/// </summary>
public sealed class NativeGraph {
 const int MaxParticles = 4000;
 public readonly string Resource, Material; public readonly Simulation Simulation = new Simulation();
 readonly List<Emitter> emitters = new List<Emitter>(); readonly Random random; bool stopped, started; V3 lastOrigin;
 public NativeGraph(Data graphs, string resource, int seed) {
  var g = graphs[resource]; Resource = resource; Material = g["material"].Value; random = new Random(seed);
  foreach (var c in g.Children) if (c.Name == "emitter") emitters.Add(new Emitter(c));
  for (int i = 0; i < 5; i++) Simulation.Points[i] = new Frame { Forward = new V3(1, 0, 0), Left = new V3(0, 1, 0), Up = new V3(0, 0, 1) };
 }
 public void SetControlPoint(int index, Frame frame) { if (index < 0 || index > 4) throw new ArgumentOutOfRangeException(nameof(index)); Simulation.Points[index] = frame; }
 public void Stop() => stopped = true;
 public bool Finished => Simulation.Particles.Count == 0 && emitters.TrueForAll(e => e.Over(stopped, Simulation.Time));
 /// <summary>
 /// Ages and moves the live particles (following ones also move with the origin), removes the
 /// dead, then emits: the burst on the first step, the rate while the emitter is not over.
 /// </summary>
 public void Step(float dt, V3 origin) {
  if (!started) lastOrigin = origin; var shift = origin - lastOrigin; lastOrigin = origin;
  foreach (var p in Simulation.Particles) {
   p.Age += dt; if (p.Follow) p.Position += shift;
   p.Velocity.Z -= p.Gravity * dt; p.Velocity *= Math.Max(0, 1 - p.Drag * dt); p.Position += p.Velocity * dt;
  }
  Simulation.Particles.RemoveAll(p => p.Age >= p.Life);
  foreach (var e in emitters) {
   if (e.Over(stopped, Simulation.Time)) continue;
   int count = started ? 0 : (int)e.Burst.Get(Simulation.Points);
   e.Pending += e.Rate.Get(Simulation.Points) * dt; int rated = (int)e.Pending; e.Pending -= rated; count += rated;
   for (int i = 0; i < count && Simulation.Particles.Count < MaxParticles; i++) Simulation.Particles.Add(Emit(e));
  }
  started = true; Simulation.Time += dt;
 }
 float R() => (float)random.NextDouble();
 Particle Emit(Emitter e) {
  var pts = Simulation.Points; var ctx = Simulation.Context; var f = pts[e.Point];
  switch (e.At) {
   case "line": f = pts[0]; f.Position = pts[0].Position + (pts[1].Position - pts[0].Position) * R(); break;
   case "ring": { double a = R() * Math.PI * 2; f.Position += (f.Forward * (float)Math.Cos(a) + f.Left * (float)Math.Sin(a)) * e.Radius.Get(pts); break; }
   case "bone": if (ctx.ModelBone != null) f = ctx.ModelBone(e.Name); break;
   case "attachment": if (ctx.ModelAttachment != null) f = ctx.ModelAttachment(e.Name); break;
   case "hitbox": {
    var boxes = ctx.ModelHitboxes?.Invoke(); if (boxes == null || boxes.Count == 0) break;
    var b = boxes[random.Next(boxes.Count)]; f = b.Frame; f.Position += f.Forward * ((R() - .5f) * b.Size.X) + f.Left * ((R() - .5f) * b.Size.Y) + f.Up * ((R() - .5f) * b.Size.Z); break;
   }
   case "skin": if (ctx.SkinPoint != null) f.Position = ctx.SkinPoint(random); break;
  }
  var v = f.Forward * e.Forward.Get(pts) + f.Left * e.Left.Get(pts) + f.Up * e.Up.Get(pts);
  float spread = e.Spread.Get(pts) * (float)Math.PI / 180, speed = v.Length;
  if (spread > 0 && speed > 0) {
   // Turns the velocity by a random angle up to the spread, about a random axis across it.
   var d = v / speed; var side = V3.Cross(d, Math.Abs(d.X) < .9f ? new V3(1, 0, 0) : new V3(0, 1, 0)).Normalized; var other = V3.Cross(d, side);
   double turn = R() * spread, around = R() * Math.PI * 2;
   v = (d * (float)Math.Cos(turn) + (side * (float)Math.Cos(around) + other * (float)Math.Sin(around)) * (float)Math.Sin(turn)) * speed;
  }
  var tint = e.Tint >= 0 ? pts[e.Tint].Position : new V3(1, 1, 1);
  return new Particle { Position = f.Position, Velocity = v, Life = e.Life.Get(pts), StartSize = e.Size.Get(pts), EndSize = e.EndSize.Get(pts), R = e.Color[0] * tint.X, G = e.Color[1] * tint.Y, B = e.Color[2] * tint.Z,
   A = e.Alpha.Get(pts), Fade = e.Fade, Gravity = e.Gravity.Get(pts), Drag = e.Drag.Get(pts), Follow = e.Follow };
 }
}
}
