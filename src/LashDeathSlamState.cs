/*
 * Runs a three-phase grab-and-slam. LashDeathSlamState lifts the caster and picks up to 32 living
 * enemies within 35 units, nearest first. LashDeathSlamThrowState flies the caster along a curve
 * to a landing point, while each non-boss victim is pulled in front of the caster and then dropped
 * onto a spiral of spots around that point. LashDeathSlamImpactState deals damage and a slow
 * around the landing spot. On the server, LashSlamVictim zeroes each grabbed body's gravity and
 * pins it to a computed position until released; target arrays and points reach other peers
 * through each state's serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Wish.Lash
{
    /// <summary>
    /// Tuning values and helpers shared by the three states, the victim component and the
    /// indicator.
    /// </summary>
    internal static class LashDeathSlamRules
    {
        internal const int MaxTargets = 32;
        internal const float GrabRadius = 35f;
        internal const float ImpactRadius = 6f;
        internal const float Damage = 8.75f;
        internal const float PullSeconds = .3f;
        internal const float SlamSpeed = 40.64f;
        /// <summary>
        /// Compares squared distances, so no square root is taken; a point exactly 35 units away
        /// counts as inside.
        /// </summary>
        internal static bool InSphere(Vector3 center, Vector3 point) => (point - center).sqrMagnitude <= GrabRadius * GrabRadius;
        /// <summary>
        /// Scans every live CharacterBody, keeps enemies of the owner's team that are alive and
        /// within GrabRadius of the owner's core, sorts them by squared distance and keeps the
        /// nearest MaxTargets. Returns an empty array when the owner or its team component is
        /// missing.
        /// </summary>
        internal static CharacterBody[] Acquire(CharacterBody owner)
        {
            if (!owner || !owner.teamComponent) return new CharacterBody[0];
            var teams = TeamMask.GetUnprotectedTeams(owner.teamComponent.teamIndex);
            return CharacterBody.readOnlyInstancesList
                .Where(t => t && t != owner && t.healthComponent && t.healthComponent.alive && t.teamComponent
                    && teams.HasTeam(t.teamComponent.teamIndex) && InSphere(owner.corePosition, t.corePosition))
                .OrderBy(t => (t.corePosition - owner.corePosition).sqrMagnitude)
                .Take(MaxTargets)
                .ToArray();
        }
        internal static void WriteTargets(NetworkWriter writer, GameObject[] targets)
        {
            // The count is capped at MaxTargets, so it fits in one byte and matches the number of
            // objects written next; ReadTargets reads them back in the same order.
            writer.Write((byte)Mathf.Min(MaxTargets, targets.Length));
            foreach (var target in targets.Take(MaxTargets)) writer.Write(target);
        }
        internal static GameObject[] ReadTargets(NetworkReader reader)
        {
            var count = reader.ReadByte();
            // Rejects counts above the cap before allocating, so a deserialized array never
            // exceeds what WriteTargets can produce.
            if (count > MaxTargets) throw new InvalidOperationException("Invalid Death Slam target count");
            var targets = new GameObject[count];
            for (var i = 0; i < count; i++) targets[i] = reader.ReadGameObject();
            return targets;
        }
        /// <summary>
        /// Places victims in a row three units ahead of the owner's feet, along the aim direction
        /// flattened onto the ground plane. (index % 5) - 2 gives -2..2, so lateral offsets run
        /// from -1.1 to 1.1. For example, index 0 lands at -1.1 and index 7 at 0; every five
        /// indices reuse the same spots.
        /// </summary>
        internal static Vector3 Gather(CharacterBody owner, int index)
        {
            var forward = Vector3.ProjectOnPlane(owner.inputBank.aimDirection, Vector3.up).normalized;
            // Aiming almost straight up or down leaves a near-zero flattened vector, so the body's
            // facing is used instead.
            if (forward.sqrMagnitude < .01f) forward = owner.transform.forward;
            var side = Vector3.Cross(Vector3.up, forward);
            return owner.footPosition + forward * 3f + side * ((index % 5) - 2) * .55f;
        }
        /// <summary>
        /// Spiral layout around a landing point: each index turns 2.399963 radians further and
        /// moves out to .6 times sqrt(index). Index 0 sits at the centre, index 4 at radius 1.2,
        /// and from index 16 on the radius stays capped at 2.4.
        /// </summary>
        internal static Vector3 Spread(int index)
        {
            var angle = index * 2.399963f;
            var radius = Mathf.Min(2.4f, .6f * Mathf.Sqrt(index));
            return new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
        }
        internal static void Release(GameObject[] targets)
        {
            // Victim components exist only on the server, so clients do nothing here.
            if (!NetworkServer.active) return;
            foreach (var target in targets)
                if (target && target.GetComponent<LashSlamVictim>() is LashSlamVictim v) v.Release();
        }
    }
    /// <summary>
    /// Lift phase. Rises for .75 s, then hovers until the skill is released or the time limit
    /// passes.
    /// </summary>
    public sealed class LashDeathSlamState : LashCastState
    {
        private LashDeathSlamIndicator indicator;
        private const float RiseTime = .75f;
        private const float RiseSpeed = 24f;
        /// <summary>
        /// Set before handing off to the throw state, so OnExit leaves the victims held for the
        /// next state.
        /// </summary>
        private bool advancing;
        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority chooses targets; other peers receive them through OnDeserialize
            // before this runs.
            if (isAuthority) Targets = LashDeathSlamRules.Acquire(characterBody).Select(t => t.gameObject).ToArray();
            if (isAuthority && characterBody.isPlayerControlled)
            {
                var indicatorObject = new GameObject("Lash Death Slam aim marker");
                indicator = indicatorObject.AddComponent<LashDeathSlamIndicator>();
                indicator.Begin(characterBody);
            }
            controller?.Voice(4);
            controller?.Motion("ability_deathslam_lift_inair", 3f, true);
            LashAudio.Play(gameObject, "lash_death_slam_cast_", .8f, false);
            LashEffects.Cast(characterBody, "deathslam_cast", 1.5f);
            // Every peer draws a cable to each target. Only the server attaches and starts
            // LashSlamVictim, and bosses get a cable but are never moved.
            foreach (var targetObject in Targets)
            {
                var target = targetObject ? targetObject.GetComponent<CharacterBody>() : null;
                if (!target) continue;
                ropes.Add(LashEffects.Cable(characterBody, target, 5f, true));
                if (NetworkServer.active && !target.isBoss)
                {
                    var victim = targetObject.GetComponent<LashSlamVictim>();
                    if (!victim) victim = targetObject.AddComponent<LashSlamVictim>();
                    victim.Begin(characterBody);
                }
            }
            // Ungrounding first keeps the motor from cancelling the upward velocity on the first
            // frame.
            if (isAuthority && characterMotor) { characterMotor.Motor.ForceUnground(.1f); var velocity = characterMotor.velocity; velocity.y = RiseSpeed; characterMotor.velocity = velocity; }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor)
            {
                var velocity = characterMotor.velocity;
                // Holds the climb at RiseSpeed for RiseTime, about 18 units of rise, and then
                // zeroes vertical speed so the caster hovers.
                velocity.y = fixedAge < RiseTime ? RiseSpeed : 0;
                characterMotor.velocity = velocity;
            }
            // Advances once the skill is no longer held after .95 s, or at 2.3 s regardless.
            // Landing uses the same call and argument as the indicator, so the slam goes where the
            // marker showed.
            if (isAuthority && (fixedAge > .95f && !inputBank.skill4.down || fixedAge >= 2.3f))
            {
                advancing = true;
                outer.SetNextState(new LashDeathSlamThrowState { Targets = Targets, Landing = LashTargeting.Landing(characterBody, 14) });
            }
        }
        public override void OnExit()
        {
            if (indicator) UnityEngine.Object.Destroy(indicator.gameObject);
            foreach (var rope in ropes) if (rope) rope.EndAfter(2.5f);
            // Any exit other than advancing frees the victims and restores their gravity.
            if (isAuthority && !advancing) LashDeathSlamRules.Release(Targets);
            base.OnExit();
        }
        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); LashDeathSlamRules.WriteTargets(writer, Targets); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); Targets = LashDeathSlamRules.ReadTargets(reader); }
        /// <summary>
        /// Filled by Acquire on the authority or by OnDeserialize elsewhere; starts empty so the
        /// loops in OnEnter and OnExit are harmless before that.
        /// </summary>
        internal GameObject[] Targets = new GameObject[0];
        private readonly List<LashTether> ropes = new List<LashTether>();
    }
    public sealed class LashDeathSlamThrowState : LashCastState
    {
        internal GameObject[] Targets = new GameObject[0];
        internal Vector3 Landing;
        private Vector3 origin;
        private float duration;
        private bool landed;
        private bool advancing;
        public override void OnEnter()
        {
            base.OnEnter();
            origin = characterBody.footPosition;
            // Flight time is distance over SlamSpeed, clamped to .25–1.5 s. For example, 20 units
            // gives about .49 s, while 100 units would give 2.46 s and is cut to 1.5 s.
            duration = Mathf.Clamp(Vector3.Distance(origin, Landing) / LashDeathSlamRules.SlamSpeed, .25f, 1.5f);
            // Unsubscribed in OnExit, so the handler does not outlive the state.
            if (characterMotor) characterMotor.onHitGroundAuthority += Landed;
            controller?.Motion("ability_deathslam_throw_inair", 2.267f, true);
            LashEffects.Cast(characterBody, "deathslam_throw", .7f);
            LashAudio.Play(gameObject, "lash_death_slam_launch", .8f, false);
            if (NetworkServer.active)
            {
                var slot = 0;
                foreach (var targetObject in Targets)
                {
                    var target = targetObject ? targetObject.GetComponent<CharacterBody>() : null;
                    // Dead targets and bosses are skipped, and slot only advances for thrown
                    // victims, so spread and gather indices stay contiguous.
                    if (!target || !target.healthComponent || !target.healthComponent.alive || target.isBoss) continue;
                    var victim = targetObject.GetComponent<LashSlamVictim>();
                    // A target without a victim component, for example one released during the
                    // lift, is grabbed again here.
                    if (!victim) { victim = targetObject.AddComponent<LashSlamVictim>(); victim.Begin(characterBody); }
                    var index = slot++;
                    // Each victim is pulled to its gather spot ahead of the caster for
                    // PullSeconds, then falls onto its spiral spot around Landing over the same
                    // duration as the caster.
                    victim.Throw(Landing + LashDeathSlamRules.Spread(index), LashDeathSlamRules.Gather(characterBody, index), duration);
                }
            }
        }
        /// <summary>
        /// Ground hits in the first PullSeconds are ignored, so contact at the start of the throw
        /// cannot end it at once.
        /// </summary>
        private void Landed(ref CharacterMotor.HitGroundInfo info) { if (fixedAge >= LashDeathSlamRules.PullSeconds) landed = true; }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority) return;
            // Grounding only counts after the pull phase. The raycast fallback starts just above
            // the feet, looks .3 units down against world geometry and accepts only surfaces with
            // normal.y above .35, which excludes steep walls.
            var grounded = fixedAge >= LashDeathSlamRules.PullSeconds && characterMotor && (landed || characterMotor.isGrounded);
            if (fixedAge >= LashDeathSlamRules.PullSeconds && !grounded && characterMotor)
            {
                var capsule = characterMotor.GetComponent<CapsuleCollider>();
                var feet = characterBody.footPosition;
                // The capsule's bottom centre is a more exact foot point when a capsule exists.
                if (capsule) { var bounds = capsule.bounds; feet = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z); }
                grounded = Physics.Raycast(feet + Vector3.up * .1f, Vector3.down, out var hit, .3f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) && hit.normal.y > .35f;
            }
            if (grounded)
            {
                advancing = true;
                outer.SetNextState(new LashDeathSlamImpactState { Targets = Targets, Point = characterBody.footPosition });
            }
            else
            {
                if (characterMotor)
                {
                    // During the pull the caster keeps its horizontal motion but stops falling.
                    if (fixedAge < LashDeathSlamRules.PullSeconds) { var hold = characterMotor.velocity; hold.y = 0; characterMotor.velocity = hold; }
                    else
                    {
                        // Passing origin as both origin and gather removes the pull leg, so the
                        // caster follows only the eased curve to Landing. The velocity is the
                        // displacement needed to reach that sample within one fixed step.
                        var current = LashSlamTrajectory.Sample(origin, origin, Landing, fixedAge, duration);
                        var velocity = (current - characterBody.footPosition) / Time.fixedDeltaTime;
                        // Once the planned flight time is over without ground contact, the caster
                        // is forced downward at 20 or more so it keeps falling.
                        if (fixedAge >= LashDeathSlamRules.PullSeconds + duration) velocity.y = Mathf.Min(velocity.y, -20f);
                        characterMotor.velocity = Vector3.ClampMagnitude(velocity, 80f);
                    }
                }
                // After five seconds airborne, the state gives up and frees the victims.
                if (fixedAge > 5f) { LashDeathSlamRules.Release(Targets); outer.SetNextStateToMain(); }
            }
        }
        public override void OnExit()
        {
            if (characterMotor) characterMotor.onHitGroundAuthority -= Landed;
            if (isAuthority && !advancing) LashDeathSlamRules.Release(Targets);
            base.OnExit();
        }
        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(Landing); LashDeathSlamRules.WriteTargets(writer, Targets); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); Landing = reader.ReadVector3(); Targets = LashDeathSlamRules.ReadTargets(reader); }
    }
    public sealed class LashDeathSlamImpactState : LashCastState
    {
        internal GameObject[] Targets = new GameObject[0];
        internal Vector3 Point;
        public override void OnEnter()
        {
            base.OnEnter();
            // Stops the caster dead on landing so it does not slide off the impact point.
            if (isAuthority && characterMotor) characterMotor.velocity = Vector3.zero;
            LashEffects.Impact(characterBody, Point, 1.5f);
            if (NetworkServer.active)
            {
                // The set makes a grabbed target that is also inside the impact radius take damage
                // only once.
                var hit = new HashSet<CharacterBody>();
                var slot = 0;
                foreach (var targetObject in Targets)
                {
                    var target = targetObject ? targetObject.GetComponent<CharacterBody>() : null;
                    if (!target || !target.healthComponent || !target.healthComponent.alive) continue;
                    // Surviving victims are snapped to spiral spots around the impact; slot counts
                    // only the living ones.
                    if (targetObject.GetComponent<LashSlamVictim>() is LashSlamVictim victim) victim.Land(Point + LashDeathSlamRules.Spread(slot++));
                    hit.Add(target);
                }
                foreach (var target in LashTargeting.Nearby(characterBody, Point, LashDeathSlamRules.ImpactRadius)) if (target) hit.Add(target);
                foreach (var target in hit)
                {
                    // Bodies on the caster's own team are skipped.
                    if (!target.teamComponent || target.teamComponent.teamIndex == characterBody.teamComponent.teamIndex) continue;
                    LashTargeting.Damage(characterBody, target, LashDeathSlamRules.Damage, 1f);
                    // Each enemy hit receives the 8.75 damage coefficient and a 50% slow for four
                    // seconds.
                    target.AddTimedBuff(RoR2Content.Buffs.Slow50, 4f);
                }
                // Runs after the damage, so victims stay pinned until they are hit and then get
                // their gravity back.
                LashDeathSlamRules.Release(Targets);
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= .3f && isAuthority)
            {
                controller?.ReleaseLowerBody();
                outer.SetNextStateToMain();
            }
        }
        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(Point); LashDeathSlamRules.WriteTargets(writer, Targets); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); Point = reader.ReadVector3(); Targets = LashDeathSlamRules.ReadTargets(reader); }
    }
    internal static class LashSlamTrajectory
    {
        /// <summary>
        /// Raises a victim to two units above the higher of its own start height and the caster's
        /// feet, keeping x and z, with a smoothstep over .4 s. For example, a start y of 0 and a
        /// caster y of 10 give a target y of 12.
        /// </summary>
        internal static Vector3 Lift(Vector3 start, Vector3 caster, float age)
        {
            var target = start; target.y = Mathf.Max(start.y + 2, caster.y + 2);
            return Vector3.Lerp(start, target, Mathf.SmoothStep(0, 1, Mathf.Clamp01(age / .4f)));
        }
        /// <summary>
        /// Uses a smoothstep from origin to gather for PullSeconds, then an ease-in (t squared)
        /// from gather to destination, so speed rises toward impact. For example, with a duration
        /// of .5 and an age of .55, t is .5 and the victim is 25% of the way. Because t is clamped,
        /// the result stays at destination afterwards.
        /// </summary>
        internal static Vector3 Sample(Vector3 origin, Vector3 gather, Vector3 destination, float age, float slamDuration)
        {
            if (age < LashDeathSlamRules.PullSeconds) return Vector3.Lerp(origin, gather, Mathf.SmoothStep(0, 1, Mathf.Clamp01(age / LashDeathSlamRules.PullSeconds)));
            var t = Mathf.Clamp01((age - LashDeathSlamRules.PullSeconds) / slamDuration);
            return Vector3.Lerp(gather, destination, t * t);
        }
    }
    /// <summary>
    /// Execution order 250 runs these callbacks after scripts of lower order, so the pinned
    /// position is applied late.
    /// </summary>
    [DefaultExecutionOrder(250)]
    public sealed class LashSlamVictim : MonoBehaviour
    {
        private CharacterBody body;
        private CharacterBody owner;
        private Vector3 start;
        private Vector3 desired;
        private Vector3 origin;
        private Vector3 gather;
        private Vector3 destination;
        private float age;
        private float throwAge;
        private float slamDuration;
        private float savedGravity;
        /// <summary>
        /// Move is never called before Begin has set the body and the target position.
        /// </summary>
        private bool initialized;
        private bool throwing;
        /// <summary>
        /// Ensures the original gravity is saved only once, so a second Begin does not save the
        /// zero it set.
        /// </summary>
        private bool gravitySaved;
        private bool released;
        internal void Begin(CharacterBody attacker)
        {
            body = GetComponent<CharacterBody>();
            owner = attacker;
            start = desired = body.footPosition;
            age = throwAge = 0;
            throwing = false;
            initialized = true;
            released = false;
            if (body.characterMotor && !gravitySaved) { savedGravity = body.characterMotor.gravityScale; gravitySaved = true; body.characterMotor.gravityScale = 0; }
            var reactor = GetComponent<SetStateOnHurt>();
            // The stun only applies to bodies that have SetStateOnHurt.
            if (reactor) reactor.SetStun(6f);
        }
        internal void Throw(Vector3 point, Vector3 pull, float seconds)
        {
            // Snapshots the current foot position as the path start and resets throwAge, so the
            // pull begins where the victim hangs.
            destination = point; gather = pull; origin = body.footPosition; throwAge = 0; slamDuration = seconds; throwing = true;
        }
        /// <summary>
        /// Places the victim once at its final spot; ignored after release.
        /// </summary>
        internal void Land(Vector3 point) { if (body && !released) { desired = point; Move(); } }
        internal void Release()
        {
            // Idempotent: the first call restores gravity, stops the body and removes the
            // component.
            if (released) return;
            released = true;
            Restore();
            if (body && body.characterMotor) body.characterMotor.velocity = Vector3.zero;
            Destroy(this);
        }
        /// <summary>
        /// Clearing gravitySaved makes a second restore, for example from OnDestroy after Release,
        /// do nothing.
        /// </summary>
        private void Restore() { if (gravitySaved && body && body.characterMotor) { body.characterMotor.gravityScale = savedGravity; gravitySaved = false; } }
        private void OnDestroy() { Restore(); }
        private void FixedUpdate()
        {
            if (released) return;
            // Releases when not on the server, when Begin never ran, or when either body is gone
            // or dead.
            if (!NetworkServer.active || !initialized || !body || !body.healthComponent || !body.healthComponent.alive || !owner || !owner.healthComponent || !owner.healthComponent.alive)
            {
                Release();
                return;
            }
            // If the owner's "Body" state machine has left all three slam states, for example
            // through an interrupt, the victim is freed.
            var state = owner.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == "Body");
            if (!state || !(state.state is LashDeathSlamState || state.state is LashDeathSlamThrowState || state.state is LashDeathSlamImpactState))
            {
                Release();
                return;
            }
            age += Time.fixedDeltaTime;
            if (throwing)
            {
                throwAge += Time.fixedDeltaTime;
                desired = LashSlamTrajectory.Sample(origin, gather, destination, throwAge, slamDuration);
            }
            else desired = LashSlamTrajectory.Lift(start, owner.footPosition, age);
            Move();
            // Hard cap of eight seconds of holding, whatever the owner does.
            if (age > 8f) Release();
        }
        /// <summary>
        /// Reapplies the same target every rendered frame, so movement from other components
        /// between physics steps does not shift the victim.
        /// </summary>
        private void LateUpdate() { if (!released && initialized && NetworkServer.active && body) Move(); }
        private void Move()
        {
            // Converts the desired foot position into a transform position by the current
            // transform-to-foot offset. Motor, rigidbody and plain transform are tried in that
            // order.
            var point = body.transform.position + (desired - body.footPosition);
            if (body.characterMotor)
            {
                body.characterMotor.velocity = Vector3.zero;
                body.characterMotor.moveDirection = Vector3.zero;
                // Ungrounding keeps the motor from snapping the victim back to the floor while it
                // is held.
                body.characterMotor.Motor.ForceUnground(.1f);
                body.characterMotor.Motor.SetPosition(point, true);
            }
            else if (body.rigidbody) { body.rigidbody.velocity = Vector3.zero; body.rigidbody.position = point; }
            else body.transform.position = point;
        }
    }

    [DefaultExecutionOrder(400)]
    public sealed class LashDeathSlamIndicator : MonoBehaviour
    {
        private CharacterBody owner;
        private LineRenderer ring;
        private LineRenderer center;
        /// <summary>
        /// 65 points span 64 segments, and the last point repeats the first angle at 2π, so the
        /// ring closes.
        /// </summary>
        private readonly Vector3[] points = new Vector3[65];

        internal void Begin(CharacterBody body)
        {
            owner = body;
            ring = Line("Impact radius", .065f);
            center = Line("Aim center", .09f);
            center.positionCount = 5;
            // Positions the lines immediately so the marker is correct on its first frame.
            LateUpdate();
        }

        private LineRenderer Line(string name, float width)
        {
            var lineObject = new GameObject(name);
            // Parenting makes destroying the indicator object remove both lines.
            lineObject.transform.SetParent(transform, false);
            var line = lineObject.AddComponent<LineRenderer>();
            line.sharedMaterial = LashEffects.CableMaterial;
            line.useWorldSpace = true;
            line.widthMultiplier = width;
            line.startColor = line.endColor = new Color(.3f, .75f, 1f, .8f);
            line.textureMode = LineTextureMode.Tile;
            line.numCapVertices = 2;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            return line;
        }

        private Vector3 Surface(Vector3 point)
        {
            // Casts from four units above down eight units, so ground up to four units below is
            // found. The point is lifted .06 along the normal to sit just above the surface, or
            // .06 straight up when nothing is hit.
            return Physics.Raycast(point + Vector3.up * 4, Vector3.down, out var hit, 8, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                ? hit.point + hit.normal * .06f
                : point + Vector3.up * .06f;
        }

        private void LateUpdate()
        {
            // Removes itself if the owner dies; otherwise the lift state's OnExit destroys it.
            if (!owner || !owner.healthComponent || !owner.healthComponent.alive)
            {
                Destroy(gameObject);
                return;
            }
            if (!ring || !center) return;
            // Same landing call and argument as the lift state, so the ring matches the real slam
            // target.
            var impact = LashTargeting.Landing(owner, 14);
            for (var i = 0; i < points.Length; i++)
            {
                var angle = i * Mathf.PI * 2 / (points.Length - 1);
                points[i] = Surface(impact + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * LashDeathSlamRules.ImpactRadius);
            }
            ring.positionCount = points.Length;
            ring.SetPositions(points);
            // The five points trace left, right, back through the centre, then forward and back,
            // drawing a plus sign with a single line.
            center.SetPosition(0, Surface(impact + Vector3.left * .6f));
            center.SetPosition(1, Surface(impact + Vector3.right * .6f));
            center.SetPosition(2, Surface(impact));
            center.SetPosition(3, Surface(impact + Vector3.forward * .6f));
            center.SetPosition(4, Surface(impact + Vector3.back * .6f));
        }
    }
}
