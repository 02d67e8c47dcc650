using System;using System.Collections.Generic;using System.IO;using System.Linq;using System.Text;using RoR2;using UnityEngine;
namespace Wish.Lash{internal static class LashAudio{
static readonly List<AudioClip> clips=new List<AudioClip>();static readonly List<AudioSource> playing=new List<AudioSource>();
/// <summary>
/// Every file is read before the old clips are dropped, so a bad file leaves the loaded set as it was.
/// </summary>
internal static void Load(string directory){var loaded=Directory.GetFiles(directory,"*.wav").OrderBy(f=>f,StringComparer.Ordinal).Select(Read).ToList();clips.Clear();clips.AddRange(loaded);}
static Exception Bad(string file)=>new InvalidDataException("Lash audio: not a 16-bit PCM WAV: "+Path.GetFileName(file));
// RIFF/WAVE: chunks of a four-letter id and a size, padded to even length; fmt must come before data.
static AudioClip Read(string file){using(var r=new BinaryReader(File.OpenRead(file))){var s=r.BaseStream;if(s.Length<12||Encoding.ASCII.GetString(r.ReadBytes(4))!="RIFF")throw Bad(file);r.ReadInt32();if(Encoding.ASCII.GetString(r.ReadBytes(4))!="WAVE")throw Bad(file);int channels=0,rate=0;float[] data=null;
 while(data==null&&s.Position+8<=s.Length){string id=Encoding.ASCII.GetString(r.ReadBytes(4));int size=r.ReadInt32();if(size<0||size>s.Length-s.Position)throw Bad(file);long next=s.Position+size+(size&1);
  if(id=="fmt "){if(size<16||r.ReadInt16()!=1)throw Bad(file);channels=r.ReadInt16();rate=r.ReadInt32();r.ReadInt32();r.ReadInt16();if(r.ReadInt16()!=16||channels<1||channels>2||rate<1)throw Bad(file);}
  else if(id=="data"){if(channels==0)throw Bad(file);data=new float[size/2/channels*channels];for(int i=0;i<data.Length;i++)data[i]=r.ReadInt16()/32768f;}
  s.Position=Math.Min(next,s.Length);}
 if(data==null||data.Length==0)throw Bad(file);var clip=AudioClip.Create(Path.GetFileNameWithoutExtension(file),data.Length/channels,channels,rate,false);clip.SetData(data,0);return clip;}}
/// <summary>
/// A name ending in _ is the prefix of numbered variants, one of which is picked at random.
/// </summary>
internal static void Play(GameObject source,string name,float volume,bool follow=true){if(!source||string.IsNullOrEmpty(name))return;var matches=clips.Where(c=>c&&c.name.StartsWith(name,StringComparison.Ordinal)).ToArray();if(matches.Length==0)return;var clip=matches[UnityEngine.Random.Range(0,matches.Length)];
 var obj=new GameObject("Lash "+clip.name);obj.transform.position=source.transform.position;if(follow)obj.transform.SetParent(source.transform,true);var audio=obj.AddComponent<AudioSource>();audio.clip=clip;audio.spatialBlend=1f;
 audio.volume=volume*LashPlugin.AudioVolume.Value*AudioManager.cvVolumeMaster.value/100f*AudioManager.cvVolumeSfx.value/100f;audio.Play();playing.RemoveAll(a=>!a);playing.Add(audio);UnityEngine.Object.Destroy(obj,clip.length);}
internal static void Shutdown(){foreach(var audio in playing)if(audio){audio.Stop();UnityEngine.Object.Destroy(audio.gameObject);}playing.Clear();clips.Clear();}
}}
