/*
 * Runs per character: keeps a 29-round magazine with a timed reload, passes animation requests to
 * the bound LashVisual's Motion, plays weapon and voice sounds, fires the "flog" skill from a
 * bound key or an unused interact press, and attaches a LashSkillHud to the HUD that follows this
 * body. LashTargeting supplies static helpers for cone and sphere target searches, server-side
 * damage that reports the health actually removed, and a ground landing point. LateUpdate re-binds
 * the visual whenever it is missing or bound to another body, so the forwarding methods can
 * tolerate a late-spawned model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Wish.Lash{public sealed class LashController : MonoBehaviour{
/// <summary>
/// Ammo starts full at 29. reloadAt and reloadDuration are set only by Reload and read by Update.
/// midReload makes sure the mid-reload sound plays once per reload.
/// </summary>
internal CharacterBody Body; internal LashVisual Visual; internal GenericSkill Flog; internal int Ammo=29; internal bool Reloading; float reloadAt,reloadDuration; bool midReload; internal bool Casting; float nextVoice;
void Start(){EnsureVisual();Flog=GetComponents<GenericSkill>().FirstOrDefault(s=>s.skillName=="flog");}
/// <summary>
/// Looks for the visual under the model transform first, then anywhere under this object, including
/// inactive children; Bind is called only when the found visual belongs to a different body.
/// </summary>
void EnsureVisual(){if(!Body)Body=GetComponent<CharacterBody>();if(!Visual){var l=GetComponent<ModelLocator>(); if(l&&l.modelTransform)Visual=l.modelTransform.GetComponentInChildren<LashVisual>(true); if(!Visual)Visual=GetComponentInChildren<LashVisual>(true);} if(Visual&&Visual.Owner!=Body)Visual.Bind(Body);}
/// <summary>
/// Voice lines are throttled to one per second; calls inside that window are dropped, not queued.
/// The power number picks the clip prefix.
/// </summary>
void LateUpdate(){if(!Visual||Visual.Owner!=Body)EnsureVisual();UpdateHud();} internal void Voice(int power){if(Time.time<nextVoice)return;nextVoice=Time.time+1f;LashAudio.Play(gameObject,"lash_use_power"+power+"_",.85f*LashPlugin.VoiceVolume.Value);}
internal void Motion(string name,float duration,bool full=true){EnsureVisual();if(Visual&&Visual.Motion)Visual.Motion.Play(name,duration,full);}
internal void GroundStrikeFinish(bool aerial=true){EnsureVisual();if(Visual&&Visual.Motion)Visual.Motion.PlayGroundStrikeFinish(aerial);}
internal void ReleaseLowerBody(){if(Visual&&Visual.Motion)Visual.Motion.ReleaseFullBody();}
/// <summary>
/// Ammo is clamped at zero, and the shot that empties the magazine starts the reload itself.
/// </summary>
internal void Shot(){Ammo=Mathf.Max(0,Ammo-1);if(Visual&&Visual.Motion)Visual.Motion.Shoot();LashAudio.Play(gameObject,"lash_weapon_fire_",.55f);if(Ammo==0)Reload();}
/// <summary>
/// Repeated calls while a reload is running are ignored. Duration scales with attack speed, which
/// is floored at 0.2: at 1.0 it lasts 2.35 s, at 2.0 it lasts 1.175 s, and at 0.1 it is capped at
/// 11.75 s.
/// </summary>
void Reload(){if(Reloading)return;Reloading=true;midReload=false;reloadAt=Time.time;reloadDuration=2.35f/Mathf.Max(.2f,Body.attackSpeed);Motion("primary_stand_reload",reloadDuration,false);LashAudio.Play(gameObject,"lash_wpn_reload_start_",.6f);}
/// <summary>
/// The mid sound plays at 45% of the duration, about 1.06 s at 1.0 attack speed. Completion refills
/// to 29 and clears the flag.
/// </summary>
void Update(){if(!Body)return;if(!Visual)Visual=GetComponentInChildren<LashVisual>(true);if(Reloading&&!midReload&&Time.time-reloadAt>=reloadDuration*.45f){midReload=true;LashAudio.Play(gameObject,"lash_wpn_reload_mid_",.6f);}if(Reloading&&Time.time-reloadAt>=reloadDuration){Ammo=29;Reloading=false;LashAudio.Play(gameObject,"lash_wpn_reload_end_",.6f);}
// The bound key fires flog only on the owning player's live body, and never while paused or while
// a text field has focus.
if(Body.isPlayerControlled&&Body.hasEffectiveAuthority&&Body.healthComponent&&Body.healthComponent.alive&&Flog&&!PauseManager.isPaused&&!Typing()&&LashPlugin.FlogKey.Value.IsDown())Flog.ExecuteIfReady();}
bool interactHeld;
/// <summary>
/// Edge-triggered: only the first frame of a press counts, and interactHeld is set before the
/// option and state checks, so holding the key never fires later. Returns true only when the
/// interaction driver finds nothing to interact with.
/// </summary>
internal bool CheckInteract(InteractionDriver driver){if(!Body||!Body.inputBank)return false;bool pressed=Body.inputBank.interact.down; if(!pressed){interactHeld=false;return false;} if(interactHeld)return false;interactHeld=true;if(!LashPlugin.FlogInteract.Value||!Body.isPlayerControlled||!Body.hasEffectiveAuthority||!Body.healthComponent||!Body.healthComponent.alive||!Flog||PauseManager.isPaused||Typing())return false;return !driver.FindBestInteractableObject();}
/// <summary>
/// A key press counts as typing when the selected UI object sits inside a focused Unity or
/// TextMeshPro input field.
/// </summary>
static bool Typing(){var es=UnityEngine.EventSystems.EventSystem.current;var o=es?es.currentSelectedGameObject:null;if(!o)return false;var input=o.GetComponentInParent<UnityEngine.UI.InputField>();if(input&&input.isFocused)return true;var tmp=o.GetComponentInParent<TMPro.TMP_InputField>();return tmp&&tmp.isFocused;}
LashSkillHud skillHud;float nextHudSearch;
/// <summary>
/// Searches the scene at most once per unscaled second, so it keeps working while paused. It binds
/// to the HUD that targets this object and reuses any LashSkillHud already on it.
/// </summary>
void UpdateHud(){ if(!(Body&&Body.hasEffectiveAuthority)||!Flog)return;if(!skillHud&&Time.unscaledTime>=nextHudSearch){nextHudSearch=Time.unscaledTime+1f;foreach(var hud in UnityEngine.Object.FindObjectsOfType<HUD>())if(hud.targetBodyObject==gameObject){skillHud=hud.GetComponent<LashSkillHud>();if(!skillHud)skillHud=hud.gameObject.AddComponent<LashSkillHud>();skillHud.Bind(this,hud);break;}}}
}}

namespace Wish.Lash{internal static class LashTargeting{
/// <summary>
/// Results come in angle order, so the target nearest the crosshair comes first. Allies mode covers
/// every non-neutral team, the caller's included. The caller and dead bodies are removed, and
/// Distinct collapses bodies that have several hurtboxes.
/// </summary>
internal static IEnumerable<CharacterBody> Aim(CharacterBody body,float range,float angle,bool friends=false){ if(!body)return Enumerable.Empty<CharacterBody>(); var s=new BullseyeSearch{viewer=body,searchOrigin=body.inputBank?body.inputBank.aimOrigin:body.corePosition,searchDirection=body.inputBank?body.inputBank.aimDirection:body.transform.forward,maxDistanceFilter=range,maxAngleFilter=angle,filterByLoS=true,sortMode=BullseyeSearch.SortMode.Angle,teamMaskFilter=friends?TeamMask.allButNeutral:TeamMask.GetUnprotectedTeams(body.teamComponent.teamIndex)}; s.RefreshCandidates(); return s.GetResults().Select(h=>h.healthComponent?h.healthComponent.body:null).Where(b=>b&&b!=body&&b.healthComponent.alive).Distinct(); }
/// <summary>
/// Only teams hostile to the body are kept. It hits the precise entity layer, and each entity is
/// reduced to one live body.
/// </summary>
internal static IEnumerable<CharacterBody> Nearby(CharacterBody body,Vector3 point,float radius){ var search=new SphereSearch{origin=point,radius=radius,mask=LayerIndex.entityPrecise.mask}; return search.RefreshCandidates().FilterCandidatesByHurtBoxTeam(TeamMask.GetUnprotectedTeams(body.teamComponent.teamIndex)).FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes().Select(h=>h.healthComponent?h.healthComponent.body:null).Where(b=>b&&b.healthComponent.alive).Distinct(); }
/// <summary>
/// Returns 0 off the server. After applying the hit it raises the global hit events so on-hit
/// effects run. It returns the drop in combined health, clamped at 0, so overkill past remaining
/// health is not counted.
/// </summary>
internal static float Damage(CharacterBody attacker,CharacterBody target,float coefficient,float proc=1f){ if(!NetworkServer.active||!attacker||!target||!target.healthComponent)return 0; float before=target.healthComponent.combinedHealth; var d=new DamageInfo{attacker=attacker.gameObject,inflictor=attacker.gameObject,damage=attacker.damage*coefficient,crit=attacker.RollCrit(),procCoefficient=proc,position=target.corePosition,damageType=DamageType.Generic}; target.healthComponent.TakeDamage(d); GlobalEventManager.instance.OnHitEnemy(d,target.gameObject); GlobalEventManager.instance.OnHitAll(d,target.gameObject); return Mathf.Max(0,before-target.healthComponent.combinedHealth); }
/// <summary>
/// Aim is flattened to horizontal, with facing used when aiming nearly straight up or down. The
/// default point is `distance` ahead of the feet; a world hit within 30 units replaces it. A
/// 60-unit downward ray from 15 above then snaps the point to the ground.
/// </summary>
internal static Vector3 Landing(CharacterBody body,float distance=14f){ var ray=body.inputBank.GetAimRay(); var dir=Vector3.ProjectOnPlane(ray.direction,Vector3.up).normalized; if(dir.sqrMagnitude<.01f)dir=body.transform.forward; var target=body.footPosition+dir*distance; RaycastHit hit; if(Physics.Raycast(ray,out hit,30f,LayerIndex.world.mask,QueryTriggerInteraction.Ignore))target=hit.point; if(Physics.Raycast(target+Vector3.up*15f,Vector3.down,out hit,60f,LayerIndex.world.mask,QueryTriggerInteraction.Ignore))target=hit.point; return target; }
}}
