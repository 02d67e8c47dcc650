/*
 * Loads a shader bundle, a texture catalog and binary graph and material data, then spawns
 * short-lived effect objects that step a native particle graph on a fixed 120 Hz clock and draw it
 * from each game camera's pre-cull callback. LashEffects is the entry point, and Load must run
 * first: Spawn returns silently while Graphs is null, and the actors and tethers read its static
 * shaders, textures and materials. Each LashNativeActor converts Unity positions into the graph's
 * frame and refreshes its control points every step. LashTether draws a sagging, waving cable
 * between two bodies on a LineRenderer. LashModel reads a binary skinned-model file into a
 * GameObject hierarchy, checking every count and index.
 */
using BepInEx;
using R2API;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Wish.Lash.Native;
namespace Wish.Lash {
static class LashEffects {
internal static Data Graphs;
internal static NativeTextureCatalog Textures; internal static Shader SpriteShader; internal static Material CableMaterial, UltimateMaterial; static AssetBundle bundle;
/// <summary>
/// Reuses an already loaded bundle that holds the sprite-card shader and otherwise loads the file
/// from directory; if neither yields a bundle, this throws.
/// </summary>
internal static void Load(string directory) { bundle=AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b=>b.GetAllAssetNames().Contains("assets/nativeport/nativespritecard.shader")); if(!bundle) bundle=AssetBundle.LoadFromFile(Path.Combine(directory,"lashnativefx")); if(!bundle)throw new InvalidOperationException("Lash native shader bundle missing");
// Only the sprite and output shaders are required; the projected and model shaders are stored as
// loaded.
NativeAssets.OutputShader=bundle.LoadAsset<Shader>("assets/nativeport/nativerope.shader"); NativeAssets.ProjectedShader=bundle.LoadAsset<Shader>("assets/nativeport/nativeprojected.shader"); NativeAssets.ModelShader=bundle.LoadAsset<Shader>("assets/nativeport/nativemodel.shader"); SpriteShader=bundle.LoadAsset<Shader>("assets/nativeport/nativespritecard.shader"); if(!SpriteShader||!NativeAssets.OutputShader)throw new InvalidDataException("Lash shaders unavailable"); Textures=new NativeTextureCatalog(Path.Combine(directory,"native-textures"));
// The cable materials are built last because CableMat reads Textures. The two materials differ
// only in texture.
Graphs=Data.Load(Path.Combine(directory,"native-graphs.bytes")); NativeAssets.Materials=Data.Load(Path.Combine(directory,"native-materials.bytes")); CableMaterial=CableMat("materials/particle/cables/lash_cable_material_vmat_g_tcolor_8ca8af3e.vtex",false); UltimateMaterial=CableMat("materials/particle/cables/lash_final_strike_cable_material_vmat_g_tcolor_a00ef19e.vtex",true); }
/// <summary>
/// A render queue of 3005 draws the cable after Unity's default Transparent queue of 3000.
/// </summary>
static Material CableMat(string texture,bool ultimate) { Material m=new Material(NativeAssets.OutputShader){mainTexture=Textures.Get(texture,true),name="Lash original cable texture",renderQueue=3005}; m.SetFloat("_SrcBlend",1);m.SetFloat("_DstBlend",1);m.SetFloat("_SelfIllum",1);m.SetFloat("_Overbright",1.6f);m.SetFloat("_AddSelf",0);m.SetFloat("_Saturate",0);m.SetFloat("_RgbAlpha",0); return m; }
/// <summary>
/// Maps the key to a particle resource, and any unrecognized key gets the death-slam start effect.
/// Only the ground impact is anchored in place; every other key follows the body.
/// </summary>
internal static void Cast(CharacterBody body,string key,float seconds) {
 string resource=key=="groundstrike_air"?"particles/abilities/lash/lash_ground_strike_aerial.vpcf":key=="groundstrike_impact"?"particles/abilities/lash/lash_ground_strike_v2_cone.vpcf":key=="flog"?"particles/abilities/lash/lash_flog_cast.vpcf":key=="deathslam_cast"?"particles/abilities/lash/lash_final_strike_cast.vpcf":"particles/abilities/lash/lash_death_slam_start.vpcf";
 var dir=body.inputBank.aimDirection; var pos=body.footPosition; bool follow=key!="groundstrike_impact";
 // The impact faces the aim flattened onto the ground plane, or the character's facing when aiming
 // nearly straight up or down. It snaps to world geometry within 3 units below a point half a unit
 // above the feet, lifted 0.025 along the surface normal.
 if(!follow){ dir=Vector3.ProjectOnPlane(dir,Vector3.up).normalized; if(dir.sqrMagnitude<0.01f)dir=body.characterDirection.forward; if(Physics.Raycast(pos+Vector3.up*.5f,Vector3.down,out RaycastHit hit,3f,LayerIndex.world.mask,QueryTriggerInteraction.Ignore))pos=hit.point+hit.normal*.025f;}
 Spawn(body,resource,seconds,pos,dir,follow);
}
internal static void Impact(CharacterBody body,Vector3 position,float seconds){ Spawn(body,"particles/abilities/lash/final_strike_impact.vpcf",seconds,position,body.transform.forward,false); LashAudio.Play(body.gameObject,"lash_death_slam_impact_",.8f,false); }
/// <summary>
/// The effect starts on the target and points back at the caster, and the caster's core becomes its
/// end point.
/// </summary>
internal static void FlogHit(CharacterBody body,CharacterBody target){ Spawn(body,"particles/abilities/lash/lash_flog_lifeleach.vpcf",.6f,target.corePosition,(body.corePosition-target.corePosition).normalized,false,body.corePosition); }
internal static void Shot(CharacterBody body,Vector3 origin,Vector3 direction){
 Spawn(body,"particles/weapon_fx/lash/lash_muzzle_flash.vpcf",.12f,origin,direction,true);
 // The tracer ends at the first world hit within 80 units. Its lifetime is travel time at 300
 // units/s plus 0.08 s, so a 60-unit shot lasts 0.2 + 0.08 = 0.28 s, matching the actor's
 // flightTime.
 Vector3 end=origin+direction*80f; if(Physics.Raycast(origin,direction,out RaycastHit hit,80f,LayerIndex.world.mask,QueryTriggerInteraction.Ignore))end=hit.point;
 Spawn(body,"particles/weapon_fx/lash/lash_tracer.vpcf",Vector3.Distance(origin,end)/300f+.08f,origin,direction,false,end);
}
static void Spawn(CharacterBody body,string resource,float duration,Vector3 position,Vector3 direction,bool follow,Vector3? end=null){
 // Does nothing for a destroyed body or before Load. If Begin throws, the half-built object is
 // destroyed and a warning is logged, so the caller keeps running.
 if(!body||Graphs==null)return; GameObject g=null; try { g=new GameObject("Lash original "+Path.GetFileNameWithoutExtension(resource)); g.AddComponent<LashNativeActor>().Begin(body,resource,duration,position,direction,follow,end);} catch(Exception e){ if(g)UnityEngine.Object.Destroy(g); Debug.LogWarning("Lash effect "+resource+": "+e.Message);}
}
/// <summary>
/// Returns null when either body is missing. Callers can shorten the returned tether with EndAfter.
/// </summary>
internal static LashTether Cable(CharacterBody owner,CharacterBody target,float duration, bool ultimate=false){ if(!owner||!target)return null; var t=new GameObject("Lash tether").AddComponent<LashTether>();t.Begin(owner,target,duration,ultimate);return t;}
}
/// <summary>
/// A higher order makes this LateUpdate run after scripts left at the default order of 0.
/// </summary>
[DefaultExecutionOrder(300)]
public sealed class LashNativeActor:MonoBehaviour {
 const float Unit=0.0254f;
 CharacterBody body; NativeGraph graph; NativeGraphRenderer renderer; Vector3 origin,direction,finish; bool following,hasEnd,stopped,tracer,flog; float flightTime,age,duration,accumulator; Transform muzzle;
 /// <summary>
 /// Swaps axes: graph X is Unity z, graph Y is minus Unity x, and graph Z is Unity y, all divided
 /// by Unit. Unity (0,1,0) becomes (0,0,about 39.37).
 /// </summary>
 static V3 Source(Vector3 v)=>new V3(v.z,-v.x,v.y)/Unit;
 /// <summary>
 /// Left is d cross up, with Vector3.left as the fallback when d is vertical. Axes are multiplied
 /// by Unit before Source so that the division cancels and they keep d's length.
 /// </summary>
 Frame Facing(Vector3 p,Vector3 d){var l=Vector3.Cross(d,Vector3.up).normalized; if(l.sqrMagnitude<.001f)l=Vector3.left; var u=Vector3.Cross(l,d).normalized; return new Frame{Position=Source(p),Forward=Source(d*Unit),Left=Source(l*Unit),Up=Source(u*Unit)};}
 internal void Begin(CharacterBody owner,string resource,float seconds,Vector3 position,Vector3 aim,bool follow,Vector3? end){
  // Without an end point, the finish is placed 10 units along the aim.
  body=owner;duration=seconds;origin=position;direction=aim.normalized;following=follow;hasEnd=end.HasValue;finish=end??position+aim*10;
  // Int Random.Range excludes its maximum, so each effect gets a seed from 1 to 1073741822.
  graph=new NativeGraph(LashEffects.Graphs,resource,UnityEngine.Random.Range(1,1073741823)); renderer=new NativeGraphRenderer(graph,LashEffects.SpriteShader,LashEffects.Textures,transform,Unit,false);
  // Keeps the first transform for each name, so duplicate bone names don't make ToDictionary
  // throw.
  var l=body.GetComponent<LashController>(); var visual=l?l.Visual:null; var attachments=visual?visual.GetComponent<LashAttachments>():null; Dictionary<string,Transform> bones=visual!=null?visual.GetComponentsInChildren<Transform>(true).GroupBy(t=>t.name).ToDictionary(g=>g.Key,g=>g.First()):new Dictionary<string,Transform>();
  if(resource.Contains("muzzle")&&visual)muzzle=visual.Muzzle; var host=new NativeHostModelSampler(body,Unit); var skinner=visual?new NativeSnapshotSkinner(visual.transform,Unit):null;
  // The snapshot skinner answers only for bones that exist on the visual; any other name goes to
  // the host sampler.
  graph.Simulation.Context.ModelBone=name=>skinner!=null&&bones.ContainsKey(name)?skinner.BoneFrame(name):host.Bone(name); graph.Simulation.Context.ModelHitboxes=host.Hitboxes; graph.Simulation.Context.SkinPoint=host.Skin;
  // Looks in LashAttachments first, then bone names, then falls back to the body core facing
  // forward. A transform's -right, up and forward map to the frame's forward, left and up.
  graph.Simulation.Context.ModelAttachment=name=>{var t=attachments?attachments.Find(name):null; if(!t)bones.TryGetValue(name,out t); return t?new Frame{Position=Source(t.position),Forward=Source(-t.right*Unit),Left=Source(t.up*Unit),Up=Source(t.forward*Unit)}:Facing(body.corePosition,body.transform.forward);};
  // Control point 2 gets a fixed frame, which flog overrides below.
  graph.SetControlPoint(0,Facing(origin,direction)); graph.SetControlPoint(1,Facing(finish,direction)); graph.SetControlPoint(2,new Frame{Position=new V3(400,8,0),Forward=new V3(1,0,0),Left=new V3(0,1,0),Up=new V3(0,0,1)});
  flog=resource.EndsWith("/lash_flog_cast.vpcf"); if(flog){graph.SetControlPoint(2,Facing(origin,direction));graph.SetControlPoint(3,Facing(origin,direction));graph.SetControlPoint(4,Facing(origin,direction));}
  // A tracer's point 1 starts at the origin, and LateUpdate moves it toward finish. The 0.02 s
  // floor keeps the division in the Lerp finite for zero-length shots.
  tracer=resource.EndsWith("/lash_tracer.vpcf"); flightTime=Mathf.Max(.02f,Vector3.Distance(origin,finish)/300f); if(tracer){graph.SetControlPoint(1,Facing(origin,direction));Parameter(3,new V3(1,1,1));}
  if(resource.EndsWith("/final_strike_impact.vpcf"))Parameter(1,new V3(236.22047f,236.22047f,0));
  if(resource.EndsWith("/lash_ground_strike_v2_cone.vpcf")){Parameter(1,new V3(393.7008f,393.7008f,0));Parameter(2,new V3(1,1,1));Parameter(3,new V3(1,1,1));Parameter(4,new V3(0,0,0));}
 }
 /// <summary>
 /// Passes a constant through a control point's Position, with identity axes.
 /// </summary>
 void Parameter(int index,V3 value){graph.SetControlPoint(index,new Frame{Position=value,Forward=new V3(1,0,0),Left=new V3(0,1,0),Up=new V3(0,0,1)});}
 /// <summary>
 /// Can only shorten. With age 1 and duration 3, EndAfter(0.5) gives 1.5, while EndAfter(5) keeps
 /// 3.
 /// </summary>
 internal void EndAfter(float seconds){duration=Mathf.Min(duration,age+seconds);}
 /// <summary>
 /// Tying the camera hook to enable state stops drawing once the actor is disabled or destroyed.
 /// </summary>
 void OnEnable()=>Camera.onPreCull+=BeforeCamera; void OnDisable()=>Camera.onPreCull-=BeforeCamera;
 void LateUpdate(){
  if(graph==null)return; try {
   // Capping each frame at 0.25 s limits a hitch to 30 fixed steps.
   age+=Mathf.Min(Time.deltaTime,.25f);
   if(following&&body){origin=muzzle?muzzle.position:body.footPosition;direction=body.inputBank.aimDirection;}
   accumulator+=Mathf.Min(Time.deltaTime,.25f); const float Step=1f/120f;
   while(accumulator>=Step){
    // Time at the end of this step. With age 0.05 and accumulator 0.02, the first step simulates
    // 0.05 − 0.02 + 0.0083 ≈ 0.038 s.
    float simulated=age-accumulator+Step;
    // The tracer head travels from origin to finish over flightTime; other effects stay at the
    // current origin.
    Vector3 start=tracer?Vector3.Lerp(origin,finish,Mathf.Clamp01(simulated/flightTime)):origin;
    // Flog keeps points 2 to 4 on the moving start. Effects with a fixed end reassert point 1
    // every step.
    graph.SetControlPoint(0,Facing(start,direction));if(flog){graph.SetControlPoint(2,Facing(start,direction));graph.SetControlPoint(3,Facing(start,direction));graph.SetControlPoint(4,Facing(start,direction));}if(hasEnd&&!tracer)graph.SetControlPoint(1,Facing(finish,direction));
    graph.Step(Step,Source(start));
    accumulator-=Step;
   }
   // Stop is sent once, and the graph keeps stepping so existing particles can finish.
   if(!stopped&&age>=duration){stopped=true;graph.Stop();}
   // Destroyed once the graph reports it has finished, or 2 s past duration at the latest.
   if(age>duration+2||graph.Finished)Destroy(gameObject);
  } catch(Exception e){ Debug.LogWarning("Lash native simulation: "+e.Message); Destroy(gameObject);}
 }
 /// <summary>
 /// Draws only for game cameras that render the default layer. A render failure destroys the
 /// effect.
 /// </summary>
 void BeforeCamera(Camera camera){ if(!camera||camera.cameraType!=CameraType.Game||(camera.cullingMask&LayerIndex.defaultLayer.mask)==0||renderer==null)return; try{renderer.Draw(camera);}catch(Exception e){ Debug.LogWarning("Lash native render: "+e.Message); Destroy(gameObject);} }
 void OnDestroy(){ if(renderer!=null)renderer.Dispose(); }
}
[DefaultExecutionOrder(350)]
public sealed class LashTether:MonoBehaviour {
 /// <summary>
 /// 33 points means two endpoints plus 31 interior samples.
 /// </summary>
 CharacterBody owner,target; Transform hand; LineRenderer line; Vector3[] points=new Vector3[33]; float age,duration,wavePhase;
 /// <summary>
 /// The hand is found by name and may be null here; BeforeCamera retries the lookup each frame
 /// until it succeeds.
 /// </summary>
 internal void Begin(CharacterBody a,CharacterBody b,float seconds,bool ultimate){owner=a;target=b;duration=seconds;var l=a.GetComponent<LashController>();var v=l?l.Visual:null;hand=v?v.GetComponentsInChildren<Transform>(true).FirstOrDefault(t=>t.name=="hand_R"):null;
  // A random wave phase keeps several tethers from moving in lockstep.
  line=gameObject.AddComponent<LineRenderer>();line.sharedMaterial=ultimate?LashEffects.UltimateMaterial:LashEffects.CableMaterial;wavePhase=UnityEngine.Random.Range(0f,Mathf.PI*2);line.useWorldSpace=true;line.positionCount=points.Length;line.widthMultiplier=ultimate?.055f:.035f;line.startColor=line.endColor=new Color(.45f,.7f,1f,.9f);line.textureMode=LineTextureMode.Tile;line.numCapVertices=line.numCornerVertices=2;line.shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
 }
 internal void EndAfter(float seconds){duration=Mathf.Min(duration,age+seconds);}
 void OnEnable()=>Camera.onPreCull+=BeforeCamera; void OnDisable()=>Camera.onPreCull-=BeforeCamera;
 /// <summary>
 /// Destroyed when either body is gone, the target has no live health component, or time runs out.
 /// </summary>
 void LateUpdate(){age+=Time.deltaTime;if(!owner||!target||!target.healthComponent||!target.healthComponent.alive||age>duration)Destroy(gameObject);}
 void BeforeCamera(Camera camera){ if(!camera||camera.cameraType!=CameraType.Game||!owner||!target||!line)return;
  if(!hand){var l=owner.GetComponent<LashController>();var v=l?l.Visual:null;if(v)hand=v.GetComponentsInChildren<Transform>(true).FirstOrDefault(t=>t.name=="hand_R");}
  // The cable runs from the right hand, or the owner's core, to the target's main hurtbox, or its
  // core. A vertical cable uses Vector3.right as its sideways axis.
  Vector3 a=hand?hand.position:owner.corePosition,b=target.mainHurtBox?target.mainHurtBox.transform.position:target.corePosition; Vector3 d=(b-a).normalized,side=Vector3.Cross(d,Vector3.up).normalized; if(side.sqrMagnitude<.01f)side=Vector3.right;
  // For 10 units, sag = 0.45 and wave = 0.12. For 20 units, sag caps at 0.7 and wave at 0.24.
  float dist=Vector3.Distance(a,b),sag=Mathf.Min(.7f,dist*.045f),wave=Mathf.Clamp(dist*.012f,.06f,.24f);points[0]=a;points[points.Length-1]=b;
  // The envelope e = sin(vπ) is zero at both ends, so the endpoints stay fixed. The sideways wave
  // runs two cycles along the cable, and the vertical wave runs one and a half cycles at 35% of
  // that amplitude.
  for(int i=1;i<points.Length-1;i++){float v=(float)i/(points.Length-1),e=Mathf.Sin(v*Mathf.PI);points[i]=Vector3.Lerp(a,b,v)-Vector3.up*(e*sag)+side*(Mathf.Sin(v*Mathf.PI*4-age*11+wavePhase)*wave*e)+Vector3.up*(Mathf.Sin(v*Mathf.PI*3+age*8+wavePhase)*wave*.35f*e);}line.SetPositions(points);
 }
}
static class LashModel {
 /// <summary>
 /// Rejects negative or oversized counts before any array is allocated from them.
 /// </summary>
 static int Count(BinaryReader reader,int limit){int v=reader.ReadInt32();if(v<0||v>limit)throw new InvalidDataException("Invalid Lash model count");return v;}
 static Vector3 V3(BinaryReader r){return new Vector3(r.ReadSingle(),r.ReadSingle(),r.ReadSingle());}
 static Vector4 V4(BinaryReader r){return new Vector4(r.ReadSingle(),r.ReadSingle(),r.ReadSingle(),r.ReadSingle());}
 internal static GameObject Load(string filename,Func<string,string,Material> materialFactory){
  GameObject root=new GameObject("LashVisual");
  // The file must start with the 8-byte ASCII tag. If anything throws, root and everything under
  // it is destroyed and the exception is rethrown.
  try{using(BinaryReader reader=new BinaryReader(File.OpenRead(filename))){if(System.Text.Encoding.ASCII.GetString(reader.ReadBytes(8))!="DLKMOD01")throw new InvalidDataException("Invalid Lash model header");
  int nodes=Count(reader,4096);Transform[] transforms=new Transform[nodes];int[] parents=new int[nodes];
  // Every node is first placed under root, so a parent index may refer to a later node.
  for(int i=0;i<nodes;i++){transforms[i]=new GameObject(reader.ReadString()).transform;transforms[i].SetParent(root.transform,false);parents[i]=reader.ReadInt32();transforms[i].localPosition=V3(reader);Vector4 q=V4(reader);transforms[i].localRotation=new Quaternion(q.x,q.y,q.z,q.w);transforms[i].localScale=V3(reader);} 
  // Parent −1 leaves the node under root. Out-of-range parents and self-parents are rejected.
  for(int i=0;i<nodes;i++){int p=parents[i];if(p<-1||p>=nodes||p==i)throw new InvalidDataException("Invalid Lash node parent");if(p>=0)transforms[i].SetParent(transforms[p],false);} 
  int meshes=Count(reader,128);
  for(int m=0;m<meshes;m++){
   // Because a mesh needs a valid node index, a model with zero nodes can't contain meshes, and
   // transforms[0] below always exists.
   string meshName=reader.ReadString();string texture=reader.ReadString();int nodeIndex=reader.ReadInt32();if(nodeIndex<0||nodeIndex>=nodes)throw new InvalidDataException("Invalid Lash mesh node");
   int boneCount=Count(reader,4096);Transform[] bones=new Transform[boneCount];for(int i=0;i<boneCount;i++){int b=reader.ReadInt32();if(b<0||b>=nodes)throw new InvalidDataException("Invalid Lash bone");bones[i]=transforms[b];}
   // The inner loop fills rows, so the file stores each bind matrix as four consecutive columns.
   Matrix4x4[] binds=new Matrix4x4[boneCount];for(int i=0;i<boneCount;i++)for(int r=0;r<4;r++)for(int c=0;c<4;c++)binds[i][c,r]=reader.ReadSingle();
   int vertexCount=Count(reader,1000000);Vector3[] vertices=new Vector3[vertexCount],normals=new Vector3[vertexCount];Vector2[] uv=new Vector2[vertexCount];Vector4[] tangents=new Vector4[vertexCount];BoneWeight[] weights=new BoneWeight[vertexCount];
   // Attributes come in separate blocks: all positions, then normals, UVs and tangents.
   for(int i=0;i<vertexCount;i++)vertices[i]=V3(reader);for(int i=0;i<vertexCount;i++)normals[i]=V3(reader);for(int i=0;i<vertexCount;i++)uv[i]=new Vector2(reader.ReadSingle(),reader.ReadSingle());for(int i=0;i<vertexCount;i++)tangents[i]=V4(reader);
   // Bone indices are checked against this mesh's own bone list, not the node count.
   for(int i=0;i<vertexCount;i++){BoneWeight w=new BoneWeight{boneIndex0=reader.ReadInt32(),boneIndex1=reader.ReadInt32(),boneIndex2=reader.ReadInt32(),boneIndex3=reader.ReadInt32()};if(w.boneIndex0<0||w.boneIndex1<0||w.boneIndex2<0||w.boneIndex3<0||w.boneIndex0>=boneCount||w.boneIndex1>=boneCount||w.boneIndex2>=boneCount||w.boneIndex3>=boneCount)throw new InvalidDataException("Invalid skin binding");weights[i]=w;}
   for(int i=0;i<vertexCount;i++){BoneWeight w=weights[i];w.weight0=reader.ReadSingle();w.weight1=reader.ReadSingle();w.weight2=reader.ReadSingle();w.weight3=reader.ReadSingle();weights[i]=w;}
   // Triangle indices must come in threes, and each must be below vertexCount.
   int triangleCount=Count(reader,6000000);if(triangleCount%3!=0)throw new InvalidDataException("Invalid triangle count");int[] triangles=new int[triangleCount];for(int i=0;i<triangleCount;i++){triangles[i]=reader.ReadInt32();if(triangles[i]<0||triangles[i]>=vertexCount)throw new InvalidDataException("Invalid triangle index");}
   // A UInt32 index format permits more than 65535 vertices. Vertex colors are set to opaque
   // white.
   GameObject part=new GameObject("LashPart_"+meshName);part.transform.SetParent(transforms[nodeIndex],false);Mesh mesh=new Mesh{name="Lash "+meshName,indexFormat=UnityEngine.Rendering.IndexFormat.UInt32,vertices=vertices,normals=normals,uv=uv,tangents=tangents,boneWeights=weights,bindposes=binds,triangles=triangles};mesh.colors32=Enumerable.Repeat(new Color32(255,255,255,255),vertexCount).ToArray();
   // updateWhenOffscreen recomputes bounds from the bones, so the animated mesh isn't culled by
   // its bind-pose bounds.
   mesh.RecalculateBounds();SkinnedMeshRenderer renderer=part.AddComponent<SkinnedMeshRenderer>();renderer.sharedMesh=mesh;renderer.bones=bones;renderer.rootBone=transforms[0];renderer.localBounds=mesh.bounds;renderer.updateWhenOffscreen=true;renderer.sharedMaterial=materialFactory(meshName,texture);
  }
  // Any bytes left after the last mesh fail the load.
  if(reader.BaseStream.Position!=reader.BaseStream.Length)throw new InvalidDataException("Trailing Lash model data");
 }
 return root;
 }catch{UnityEngine.Object.Destroy(root);throw;}}
}
/// <summary>
/// A plain field holder with no constructor or checks, so callers set its fields and keep them
/// consistent.
/// </summary>
sealed class LashClip { internal string Name; internal float Duration; internal int Frames; internal float[] Values; }
}
