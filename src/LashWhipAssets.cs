/*
 * Reads whip mesh animation and path data from two binary files plus two textures, then plays a
 * short whip effect that follows the path. Load checks each file's header and counts and throws
 * InvalidDataException on a mismatch. It reads the path file after the animation because the two
 * frame counts must match, and it needs LashEffects.UltimateMaterial to exist already. Cast spawns
 * a LashWhipActor, which draws two line ribbons from the hand along the aim and blends between
 * path frames until it destroys itself after .45 s.
 */
using RoR2;
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;
namespace Wish.Lash {
internal static class LashWhipAssets {
 /// <summary>
 /// Frame-major arrays, indexed [frame][vertex or point]; they stay null until Load succeeds.
 /// </summary>
 internal static Vector3[][] Positions,Normals,PathPoints;internal static Vector2[] Uv;internal static int[] Triangles;internal static float Duration;internal static Material Material,ElectricMaterial;
 static Vector3 V(BinaryReader r)=>new Vector3(r.ReadSingle(),r.ReadSingle(),r.ReadSingle());
 internal static void Load(string directory,Material original){string whipDirectory=Path.Combine(directory,"flog-whip");
 using(var r=new BinaryReader(File.OpenRead(Path.Combine(whipDirectory,"whip-animation.bin")))){if(Encoding.ASCII.GetString(r.ReadBytes(8))!="LWHIP001")throw new InvalidDataException("Original whip animation header");int vertices=r.ReadInt32(),indices=r.ReadInt32(),frames=r.ReadInt32();Duration=r.ReadSingle();
 // The counts are bounded before any allocation. At least two frames are required because playback
 // blends between adjacent frames.
 if(vertices<1||vertices>100000||indices<3||indices>1000000||frames<2||frames>1000||Duration<=0f)throw new InvalidDataException("Original whip animation bounds");
 Uv=new Vector2[vertices];for(int i=0;i<vertices;i++)Uv[i]=new Vector2(r.ReadSingle(),r.ReadSingle());
 // Each index must name an existing vertex.
 Triangles=new int[indices];for(int i=0;i<indices;i++){Triangles[i]=r.ReadInt32();if(Triangles[i]<0||Triangles[i]>=vertices)throw new InvalidDataException("Whip triangle");}
 // Each frame stores all its positions first, then all its normals.
 Positions=new Vector3[frames][];Normals=new Vector3[frames][];for(int f=0;f<frames;f++){Positions[f]=new Vector3[vertices];Normals[f]=new Vector3[vertices];for(int v=0;v<vertices;v++)Positions[f][v]=V(r);for(int v=0;v<vertices;v++)Normals[f][v]=V(r);}}
 // The frame count must equal the animation's, and the path must have 2 to 128 points.
 using(var r=new BinaryReader(File.OpenRead(Path.Combine(whipDirectory,"whip-path.bin")))){if(Encoding.ASCII.GetString(r.ReadBytes(8))!="LWPTH001")throw new InvalidDataException("Whip path header");int frames=r.ReadInt32(),points=r.ReadInt32();if(frames!=Positions.Length||points<2||points>128)throw new InvalidDataException("Whip path bounds");
 PathPoints=new Vector3[frames][];for(int f=0;f<frames;f++){PathPoints[f]=new Vector3[points];for(int p=0;p<points;p++)PathPoints[f][p]=V(r);}}
 ElectricMaterial=new Material(LashEffects.UltimateMaterial){name="Lash animated energy whip"};
 ElectricMaterial.SetFloat("_Overbright",1.6f);
 Material=new Material(original){name="Lash original animated Flog whip"};
 // The 2×2 size is replaced by the PNG's own size when LoadImage succeeds. The normal map below is
 // created with linear color space.
 var tex=new Texture2D(2,2,TextureFormat.RGBA32,false);ImageConversion.LoadImage(tex,File.ReadAllBytes(Path.Combine(whipDirectory,"color.png")));
 // The HasProperty checks let a shader without these properties be used as the base.
 Material.SetTexture("_MainTex",tex);if(Material.HasProperty("_Color"))Material.SetColor("_Color",Color.white);if(Material.HasProperty("_Fade"))Material.SetFloat("_Fade",1f);
 var normal=new Texture2D(2,2,TextureFormat.RGBA32,false,true);ImageConversion.LoadImage(normal,File.ReadAllBytes(Path.Combine(whipDirectory,"normal.png")));
 if(Material.HasProperty("_NormalTex"))Material.SetTexture("_NormalTex",normal);}
 /// <summary>
 /// Does nothing until Load has read the whip path, so a missing or bad asset file only drops the visual.
 /// </summary>
 internal static void Cast(CharacterBody owner){if(!owner||PathPoints==null)return;var o=new GameObject("Lash original animated Flog whip");o.AddComponent<LashWhipActor>().Begin(owner);}
}
[DefaultExecutionOrder(275)]public sealed class LashWhipActor:MonoBehaviour {CharacterBody owner;Transform hand;LineRenderer core,glow;Vector3[] path;float age;
 /// <summary>
 /// The hand bone is looked up by name and may be missing, in which case Pose anchors at the body
 /// core. The path buffer is sized from the first frame, and every frame shares that count.
 /// </summary>
 internal void Begin(CharacterBody body){owner=body;var controller=owner.GetComponent<LashController>();var visual=controller?controller.Visual:null;hand=visual?visual.GetComponentsInChildren<Transform>(true).FirstOrDefault(t=>t.name=="hand_R"):null;path=new Vector3[LashWhipAssets.PathPoints[0].Length];
  core=Ribbon("Flog energy core",.014f,new Color(.55f,.8f,1f,1f));glow=Ribbon("Flog energy glow",.036f,new Color(.12f,.28f,.65f,.4f));Pose();}
 /// <summary>
 /// Line positions are local, so moving and rotating the actor carries both ribbons with the hand.
 /// </summary>
 LineRenderer Ribbon(string name,float width,Color color){var o=new GameObject(name);o.transform.SetParent(transform,false);o.layer=LayerIndex.defaultLayer.intVal;var line=o.AddComponent<LineRenderer>();line.sharedMaterial=LashWhipAssets.ElectricMaterial;line.useWorldSpace=false;line.positionCount=path.Length;line.widthMultiplier=width;line.startColor=line.endColor=color;line.numCapVertices=2;line.numCornerVertices=2;line.shadowCastingMode=ShadowCastingMode.Off;line.textureMode=LineTextureMode.Tile;return line;}
 /// <summary>
 /// The actor removes itself once its owner is gone or .45 s have passed.
 /// </summary>
 void LateUpdate(){if(!owner){Destroy(gameObject);return;}age+=Time.deltaTime;if(age>=.45f){Destroy(gameObject);return;}Pose();}
 void Pose(){
  // When aim is nearly vertical, forward is used as the up hint so LookRotation stays defined. The
  // result is then rolled 90° about the aim axis.
  Vector3 aim=owner.inputBank?owner.inputBank.aimDirection:owner.transform.forward;if(aim.sqrMagnitude<.001f)aim=owner.transform.forward;aim.Normalize();transform.position=hand?hand.position:owner.corePosition;Vector3 up=Mathf.Abs(Vector3.Dot(aim,Vector3.up))>.98f?Vector3.forward:Vector3.up;transform.rotation=Quaternion.LookRotation(aim,up)*Quaternion.Euler(0f,0f,90f);
  // Playback runs 1.1666666 times faster than Duration. With Duration 1 and 11 frames, age .3
  // gives .35 × 10 = 3.5, so it blends frames 3 and 4 at .5. Capping from at frames − 2 makes the
  // final value blend into the last frame at 1.
  float frame=Mathf.Clamp01(age*1.1666666f/LashWhipAssets.Duration)*(LashWhipAssets.PathPoints.Length-1);int from=Mathf.Min((int)frame,LashWhipAssets.PathPoints.Length-2),to=from+1;float blend=frame-from;
  // Both ribbons take the same points and differ only in width and color.
  for(int i=0;i<path.Length;i++)path[i]=Vector3.Lerp(LashWhipAssets.PathPoints[from][i],LashWhipAssets.PathPoints[to][i],blend);core.SetPositions(path);glow.SetPositions(path);}
}}
