using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Wish.Lash.Native {
/// <summary>
/// The shaders from the native effect bundle and the effect materials (native-materials.bytes:
/// per material its texture, blend "add" or "alpha", and color "r g b a").
/// </summary>
public static class NativeAssets { public static Shader OutputShader, ProjectedShader, ModelShader; public static Data Materials; }
/// <summary>
/// Texture paths map to PNG files in one folder by their file name: "a/b/name.vtex" is "name.png".
/// Each texture is loaded once per wrap mode and kept.
/// </summary>
public sealed class NativeTextureCatalog {
 readonly string folder; readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();
 public NativeTextureCatalog(string folder) { this.folder = folder; }
 public static string FileName(string path) => Path.GetFileNameWithoutExtension(path) + ".png";
 public Texture2D Get(string path, bool repeat) {
  string key = (repeat ? "repeat " : "clamp ") + path; if (loaded.TryGetValue(key, out var texture)) return texture;
  var bytes = File.ReadAllBytes(Path.Combine(folder, FileName(path)));
  texture = new Texture2D(2, 2, TextureFormat.RGBA32, false) { name = path };
  if (!ImageConversion.LoadImage(texture, bytes)) throw new InvalidDataException("Lash texture " + path + " is not an image");
  texture.wrapMode = repeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp; loaded.Add(key, texture); return texture;
 }
}
/// <summary>
/// Draws a graph's live particles as one mesh of camera-facing quads, 4 vertices each, with the
/// graph's material. Graph (x, y, z) is Unity (-y, z, x) times unit. With local, graph space is
/// the root's local space; otherwise it is world space.
/// </summary>
public sealed class NativeGraphRenderer : IDisposable {
 readonly NativeGraph graph; readonly Transform root; readonly float unit; readonly bool local; readonly Mesh mesh; readonly Material material;
 public NativeGraphRenderer(NativeGraph graph, Shader spriteShader, NativeTextureCatalog textures, Transform root, float unit, bool local) {
  this.graph = graph; this.root = root; this.unit = unit; this.local = local;
  var info = NativeAssets.Materials[graph.Material]; var blend = info.S("blend", "add"); var c = info.Floats("color", 1, 1, 1, 1);
  if ((blend != "add" && blend != "alpha") || c.Length != 4) throw new InvalidDataException("Lash material " + graph.Material + ": bad blend or color");
  material = new Material(spriteShader) { name = "Lash " + graph.Material, mainTexture = textures.Get(info["texture"].Value, false), renderQueue = 3000 };
  // Blend factors as Unity numbers them: One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10.
  material.SetFloat("_SrcBlend", blend == "add" ? 1 : 5); material.SetFloat("_DstBlend", blend == "add" ? 1 : 10); material.SetColor("_Color", new Color(c[0], c[1], c[2], c[3]));
  mesh = new Mesh { name = "Lash " + Path.GetFileNameWithoutExtension(graph.Resource) };
 }
 public void Draw(Camera camera) {
  var particles = graph.Simulation.Particles; int n = particles.Count; if (n == 0) return;
  Vector3 right = camera.transform.right, up = camera.transform.up; if (local) { right = root.InverseTransformDirection(right); up = root.InverseTransformDirection(up); }
  var vertices = new Vector3[n * 4]; var uv = new Vector2[n * 4]; var colors = new Color[n * 4]; var triangles = new int[n * 6];
  for (int i = 0; i < n; i++) {
   var p = particles[i]; var centre = new Vector3(-p.Position.Y, p.Position.Z, p.Position.X) * unit; float half = p.Size * unit * .5f; Vector3 r = right * half, u = up * half; int v = i * 4;
   vertices[v] = centre - r - u; vertices[v + 1] = centre + r - u; vertices[v + 2] = centre + r + u; vertices[v + 3] = centre - r + u;
   uv[v] = new Vector2(0, 0); uv[v + 1] = new Vector2(1, 0); uv[v + 2] = new Vector2(1, 1); uv[v + 3] = new Vector2(0, 1);
   colors[v] = colors[v + 1] = colors[v + 2] = colors[v + 3] = new Color(p.R, p.G, p.B, p.Alpha);
   int t = i * 6; triangles[t] = v; triangles[t + 1] = v + 2; triangles[t + 2] = v + 1; triangles[t + 3] = v; triangles[t + 4] = v + 3; triangles[t + 5] = v + 2;
  }
  mesh.Clear(); mesh.vertices = vertices; mesh.uv = uv; mesh.colors = colors; mesh.triangles = triangles;
  Graphics.DrawMesh(mesh, local ? root.localToWorldMatrix : Matrix4x4.identity, material, root.gameObject.layer, camera);
 }
 public void Dispose() { UnityEngine.Object.Destroy(mesh); UnityEngine.Object.Destroy(material); }
}
}
