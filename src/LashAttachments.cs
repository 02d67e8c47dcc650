using System.Collections.Generic;using System.IO;using System.Linq;using UnityEngine;using Wish.Lash.Native;
namespace Wish.Lash{public sealed class LashAttachments:MonoBehaviour{
struct Entry{internal string Name,Bone;internal Vector3 Position;internal Quaternion Rotation;}
static Entry[] entries=new Entry[0];Dictionary<string,Transform> found;int boundTo;
/// <summary>
/// Each block is an attachment: `name { bone B  position "x y z"  rotation "x y z" }`, metres and Euler degrees local to the bone.
/// </summary>
internal static void Load(string path){entries=Data.Load(path).Children.Select(a=>new Entry{Name=a.Name,Bone=a["bone"].Value,Position=V(a.Floats("position",0,0,0)),Rotation=Quaternion.Euler(V(a.Floats("rotation",0,0,0)))}).ToArray();}
static Vector3 V(float[] p){if(p.Length!=3)throw new InvalidDataException("Lash attachment: a vector needs 3 numbers");return new Vector3(p[0],p[1],p[2]);}
internal void Bind(LashVisual visual){Attach(visual.transform);}
/// <summary>
/// Children made by an earlier Bind (or copied with a clone) are reused, so each exists once; the
/// instance id tells a clone, whose map would still point into the original, to map again.
/// </summary>
void Attach(Transform root){found=new Dictionary<string,Transform>();boundTo=GetInstanceID();var bones=root.GetComponentsInChildren<Transform>(true);foreach(var e in entries){var bone=bones.FirstOrDefault(t=>t.name==e.Bone);if(!bone)continue;var t=bone.Find(e.Name);if(!t){t=new GameObject(e.Name).transform;t.SetParent(bone,false);}t.localPosition=e.Position;t.localRotation=e.Rotation;found[e.Name]=t;}}
internal Transform Find(string name){if(found==null||boundTo!=GetInstanceID())Attach(transform);return name!=null&&found.TryGetValue(name,out var t)&&t?t:null;}
}}
