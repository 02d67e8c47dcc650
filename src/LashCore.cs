/*
 * Defines the character's skill states: a burst-firing primary gun and several cast abilities that
 * share a LashController found on the same object. The gun state fires up to three shots per cycle
 * and, while the fire input is held, replaces itself with a new gun state carrying the leftover
 * time. Each cast state sets controller.Casting on enter and clears it on exit; the gun state
 * checks that flag and stops firing while a cast runs. The ground strike falls until it lands,
 * then passes its aerial flag, fall height and direction to the impact state, which applies damage
 * on the server.
 */
using EntityStates;
using RoR2;
using RoR2.Networking;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
namespace Wish.Lash {
public sealed class LashGunState : BaseSkillState {
 LashController controller; int fired; float interval,cycle;
 internal float CarryAge;
 /// <summary>
 /// Both timings shrink with attack speed, which is floored at 0.2. At attack speed 1 the interval
 /// is .084 s and the cycle .4305 s; at attack speed 2 they are .042 s and .21 s. CarryAge is
 /// clamped just below the cycle so a chained state cannot start past its own end.
 /// </summary>
 public override void OnEnter(){base.OnEnter();controller=GetComponent<LashController>();interval=.084f/Mathf.Max(.2f,attackSpeedStat);cycle=.4305f/Mathf.Max(.2f,attackSpeedStat);CarryAge=Mathf.Clamp(CarryAge,0f,cycle*.99f);Fire();}
 /// <summary>
 /// fired is counted before the early return, so a burst slot is used up even when ammo runs out or
 /// a cast starts. The muzzle position, Shot and the effects run on every instance, but only the
 /// server creates the bullet.
 /// </summary>
 void Fire(){fired++;if(!controller||controller.Ammo<=0||controller.Casting)return;characterBody.SetAimTimer(2f);var r=GetAimRay();Vector3 muzzle=controller.Visual&&controller.Visual.Muzzle?controller.Visual.Muzzle.position:r.origin;controller.Shot();LashEffects.Shot(characterBody,muzzle,r.direction);if(!NetworkServer.active)return;new BulletAttack{owner=gameObject,weapon=gameObject,origin=r.origin,aimVector=r.direction,damage=damageStat*.75f,force=20f,isCrit=RollCrit(),bulletCount=1,radius=.15f,maxDistance=120f,procCoefficient=1f,minSpread=0,maxSpread=.3f,hitEffectPrefab=LashPlugin.Hit,stopperMask=LayerIndex.CommonMasks.bullet}.Fire();}
 public override void FixedUpdate(){base.FixedUpdate();if(!controller||controller.Reloading||controller.Casting||controller.Ammo<=0){if(isAuthority)outer.SetNextStateToMain();return;}
 // OnEnter already fired shot one, so shot two is due at one interval and shot three at two
 // intervals (0, .084 and .168 s at attack speed 1). The while loop fires every overdue shot in a
 // single tick, and the small epsilon absorbs float rounding at exact boundaries.
 float skillAge=fixedAge+CarryAge;while(fired<3&&skillAge+.000001f>=fired*interval&&controller.Ammo>0)Fire();
 // The overshoot past the cycle becomes the next state's CarryAge so chained bursts keep their
 // spacing; for example, skillAge .45 with cycle .4305 hands on .0195 s.
 if(skillAge>=cycle&&isAuthority){if(inputBank.skill1.down&&!controller.Reloading&&!controller.Casting&&controller.Ammo>0)outer.SetNextState(new LashGunState{CarryAge=skillAge-cycle});else outer.SetNextStateToMain();}}
 /// <summary>
 /// CarryAge is sent with the state so remote instances start with the same burst offset.
 /// </summary>
 public override void OnSerialize(NetworkWriter writer){base.OnSerialize(writer);writer.Write(CarryAge);}
 public override void OnDeserialize(NetworkReader reader){base.OnDeserialize(reader);CarryAge=reader.ReadSingle();}
 public override InterruptPriority GetMinimumInterruptPriority()=>InterruptPriority.Skill; }

/// <summary>
/// Base for casts: the Casting flag it keeps while active makes the gun state exit and block new
/// bursts.
/// </summary>
public abstract class LashCastState : BaseSkillState {
 protected LashController controller;
 public override void OnEnter(){base.OnEnter();controller=GetComponent<LashController>();if(controller)controller.Casting=true;characterBody.SetAimTimer(3f);}
 public override void OnExit(){if(controller)controller.Casting=false;base.OnExit();}
 public override InterruptPriority GetMinimumInterruptPriority()=>InterruptPriority.PrioritySkill; }

public sealed class LashGroundStrikeState : LashCastState {
 float highest; bool startedInAir; bool loopStarted; bool landed; bool finishing; Vector3 direction;
 /// <summary>
 /// highest starts at the current foot height so the fall height can be measured later. An airborne
 /// start plays the airdrop animation; a grounded start finishes at once. Landed stays subscribed
 /// until OnExit removes it.
 /// </summary>
 public override void OnEnter(){base.OnEnter();highest=characterBody.footPosition.y;startedInAir=characterMotor&&!characterMotor.isGrounded;if(characterMotor)characterMotor.onHitGroundAuthority+=Landed;UpdateDirection();controller?.Voice(1);if(startedInAir)controller?.Motion("ability_groundstrike_airdrop_start",.3f,true);else controller?.GroundStrikeFinish(false);LashAudio.Play(gameObject,"lash_ground_strike_downstrike_",.75f);if(startedInAir)LashEffects.Cast(characterBody,"groundstrike_air",.7f);}
 /// <summary>
 /// Keeps the last flat aim direction when the view points nearly straight up or down, falling back
 /// to the body's facing only if no direction was ever set.
 /// </summary>
 void UpdateDirection(){Vector3 candidate=Vector3.ProjectOnPlane(GetAimRay().direction,Vector3.up);if(candidate.sqrMagnitude>.01f)direction=candidate.normalized;else if(direction.sqrMagnitude<.01f)direction=characterDirection.forward;}
 void Landed(ref CharacterMotor.HitGroundInfo hit){landed=true;}
 public override void OnExit(){if(characterMotor)characterMotor.onHitGroundAuthority-=Landed;base.OnExit();}
 /// <summary>
 /// While falling, a ray starts .15 above the capsule bottom and reaches .4 down, so ground up to
 /// .25 below counts as landed. The normal.y &gt; .35 test rejects steep walls.
 /// </summary>
 public override void FixedUpdate(){base.FixedUpdate();if(finishing)return;highest=Mathf.Max(highest,characterBody.footPosition.y);UpdateDirection();bool snap=landed||(characterMotor&&characterMotor.isGrounded);if(startedInAir&&!snap&&characterMotor&&characterMotor.velocity.y<=0f){var capsule=characterMotor.GetComponent<CapsuleCollider>();Vector3 probeOrigin=capsule?new Vector3(capsule.bounds.center.x,capsule.bounds.min.y,capsule.bounds.center.z):characterBody.footPosition;snap=Physics.Raycast(probeOrigin+Vector3.up*.15f,Vector3.down,out RaycastHit patch,.4f,LayerIndex.world.mask,QueryTriggerInteraction.Ignore)&&patch.normal.y>.35f;}
 // An airborne start stays here until it snaps to ground or 8 s pass; a grounded start only lasts
 // .2 s. After .15 s the authority sets the velocity: 26 times the flat aim length plus 8 times
 // input, capped at 32, with 32 downward. Level aim and no input gives 26 forward and 32 down.
 if((startedInAir||fixedAge<.2f)&&(!startedInAir||!snap)&&fixedAge<=8f){if(startedInAir&&fixedAge>.15f){if(!loopStarted){loopStarted=true;controller?.Motion("ability_groundstrike_airdrop_loop",8f,true);}if(isAuthority&&characterMotor){Vector3 aim=GetAimRay().direction;float reach=Mathf.Clamp(Vector3.ProjectOnPlane(aim,Vector3.up).magnitude,0f,1f);Vector3 drift=direction*(26f*reach)+(inputBank?inputBank.moveVector:Vector3.zero)*8f;drift=Vector3.ClampMagnitude(drift,32f);characterMotor.velocity=drift+Vector3.down*32f;}}return;}
 // finishing stops later ticks from requesting the transition again. Height is clamped to 0..25.
 finishing=true;if(isAuthority)outer.SetNextState(new LashGroundStrikeImpactState{Aerial=startedInAir,Height=Mathf.Clamp(highest-characterBody.footPosition.y,0f,25f),Direction=direction});}}

public sealed class LashGroundStrikeImpactState:LashCastState{internal bool Aerial;internal float Height;internal Vector3 Direction;
/// <summary>
/// Horizontal motion is cancelled and downward speed removed, but upward speed is kept.
/// </summary>
public override void OnEnter(){base.OnEnter();if(isAuthority&&characterMotor){var v=characterMotor.velocity;v.x=0;v.z=0;v.y=Mathf.Max(0f,v.y);characterMotor.velocity=v;}
 if(Aerial)controller?.GroundStrikeFinish(true);LashEffects.Cast(characterBody,"groundstrike_impact",1.4f);LashAudio.Play(gameObject,"lash_ground_strike_impact",.8f);
 // A target within 10 is hit if it lies within 2 units horizontally or within 60° of Direction,
 // since cos(π/3) is .5. Damage is 5 + .45 × Height, which gives 16.25 at the maximum height of
 // 25.
 if(NetworkServer.active)foreach(var target in LashTargeting.Nearby(characterBody,characterBody.footPosition,10f).ToArray()){Vector3 offset=Vector3.ProjectOnPlane(target.corePosition-characterBody.corePosition,Vector3.up);if(offset.sqrMagnitude<4f||Vector3.Dot(offset.normalized,Direction)>=Mathf.Cos(Mathf.PI/3f))LashTargeting.Damage(characterBody,target,5f+Height*.45f,1f);}}
 public override void FixedUpdate(){base.FixedUpdate();if(fixedAge>=.25f&&isAuthority)outer.SetNextStateToMain();}
 /// <summary>
 /// These fields come from the previous state, so they are serialized for every instance to agree.
 /// </summary>
 public override void OnSerialize(NetworkWriter writer){base.OnSerialize(writer);writer.Write(Aerial);writer.Write(Height);writer.Write(Direction);}
 public override void OnDeserialize(NetworkReader reader){base.OnDeserialize(reader);Aerial=reader.ReadBoolean();Height=reader.ReadSingle();Direction=reader.ReadVector3();}}

public sealed class LashGrappleState : LashCastState {
 CharacterBody target;bool launched;
/// <summary>
/// The first result of the aim query is the grapple target; without one the state ends on the
/// authority before any effects play.
/// </summary>
public override void OnEnter(){base.OnEnter();target=LashTargeting.Aim(characterBody,30f,30f,true).FirstOrDefault();if(!target){if(isAuthority)outer.SetNextStateToMain();return;}controller?.Voice(2);controller?.Motion("ability_grapple_start",.3f,true);LashEffects.Cable(characterBody,target,.65f);LashAudio.Play(gameObject,"lash_a2_grapple_cast",.8f);}
 /// <summary>
 /// The launch happens once, after .08 s. ForceUnground keeps a grounded motor from cancelling the
 /// upward part: 16 toward the target horizontally and 24 up.
 /// </summary>
 public override void FixedUpdate(){base.FixedUpdate();if(target&&!launched&&fixedAge>=.08f){launched=true;controller?.Motion("ability_grapple_in_air",.65f,true);if(isAuthority&&characterMotor){characterMotor.Motor.ForceUnground(.1f);Vector3 dir=Vector3.ProjectOnPlane(target.corePosition-characterBody.corePosition,Vector3.up).normalized;characterMotor.velocity=dir*16f+Vector3.up*24f;}}
 if(fixedAge>=.4f&&isAuthority)outer.SetNextStateToMain();}}

public sealed class LashFlogState : LashCastState {
 bool fired;
public override void OnEnter(){base.OnEnter();controller?.Voice(3);controller?.Motion("ability_flog",.95f,false);LashAudio.Play(gameObject,"lash_a3_flog_cast",.8f);LashEffects.Cast(characterBody,"flog",.95f);LashWhipAssets.Cast(characterBody);}
 /// <summary>
 /// The hit lands once at .15 s, on up to 30 targets. Healing sums the returned damage: .4 of it
 /// per player-controlled target and .16 otherwise, so 100 damage to a monster heals 16. Healing
 /// happens on the server only.
 /// </summary>
 public override void FixedUpdate(){base.FixedUpdate();if(!fired&&fixedAge>=.15f){fired=true;if(NetworkServer.active){float heal=0;foreach(var target in LashTargeting.Aim(characterBody,20f,40f,false).Take(30).ToArray()){var damage=LashTargeting.Damage(characterBody,target,5.4f,1f);heal+=damage*(target.isPlayerControlled?.4f:.16f);LashEffects.FlogHit(characterBody,target);LashAudio.Play(target.gameObject,"lash_a3_flog_impact_",.6f);}if(heal>0)healthComponent.Heal(heal,default,true);}}
 if(fired&&isAuthority)outer.SetNextStateToMain();}}
}
