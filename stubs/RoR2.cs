// Plain stand-in for Risk of Rain 2 (RoR2, RoR2.Skills, RoR2.UI, RoR2.ContentManagement, RoR2.Networking, EntityStates), written from Lash's calls; not the game's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using EntityStates;
using KinematicCharacterController;
using MonoMod.RuntimeDetour;
using R2API;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace RoR2
{
    public enum TeamIndex : sbyte { None = -1, Neutral, Player, Monster }
    public struct TeamMask
    {
        int bits;
        public static TeamMask allButNeutral => new TeamMask { bits = 1 << (int)TeamIndex.Player | 1 << (int)TeamIndex.Monster };
        /// <summary>
        /// The mask 7 covers only Neutral, Player and Monster; the game has further teams, such as
        /// Lunar and Void.
        /// </summary>
        public static TeamMask GetUnprotectedTeams(TeamIndex team) => new TeamMask { bits = 7 & ~(team >= 0 ? 1 << (int)team : 0) };
        public bool HasTeam(TeamIndex team) => team >= 0 && (bits & 1 << (int)team) != 0;
    }
    public class TeamComponent : MonoBehaviour { public TeamIndex teamIndex = TeamIndex.None; }

    public struct LayerIndex
    {
        public int intVal;
        public int mask => 1 << intVal;
        public static readonly LayerIndex defaultLayer = new LayerIndex { intVal = 0 }, entityPrecise = new LayerIndex { intVal = 10 }, world = new LayerIndex { intVal = 11 };
        public static class CommonMasks { public static readonly int bullet = world.mask | entityPrecise.mask; }
    }

    public class BuffDef : ScriptableObject { }
    public static class RoR2Content
    {
        public static class Buffs
        {
            static BuffDef slow;
            public static BuffDef Slow50 { get { if (!slow) { slow = ScriptableObject.CreateInstance<BuffDef>(); slow.name = "bdSlow50"; } return slow; } }
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instances.AsReadOnly();
        [Flags] public enum BodyFlags { IgnoreFallDamage = 1 }
        sealed class TimedBuff { public BuffDef buffDef; public float timer; }
        public string baseNameToken, subtitleNameToken;
        public Texture portraitIcon;
        public Color bodyColor;
        public BodyFlags bodyFlags;
        public float baseMaxHealth = 110, levelMaxHealth = 33, baseRegen, levelRegen, baseDamage = 12, levelDamage = 2.4f, baseArmor, baseMoveSpeed = 7, baseAttackSpeed = 1, baseCrit, baseJumpPower = 15, level = 1;
        public int baseJumpCount = 1;
        public bool isPlayerControlled, isBoss, isSprinting;
        /// <summary>
        /// Always true here; in the game it depends on network authority over the body.
        /// </summary>
        public bool hasEffectiveAuthority => true;
        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float damage { get; private set; }
        public float armor { get; private set; }
        public float moveSpeed { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float jumpPower { get; private set; }
        readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        internal float aimTimer;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public HurtBoxGroup hurtBoxGroup { get { var m = modelLocator; return m && m.modelTransform ? m.modelTransform.GetComponent<HurtBoxGroup>() : null; } }
        public HurtBox mainHurtBox { get { var g = hurtBoxGroup; return g ? g.mainHurtBox : null; } }
        public Vector3 corePosition => transform.position;
        public Vector3 footPosition { get { var c = GetComponent<CapsuleCollider>(); var p = transform.position; return c ? new Vector3(p.x, c.bounds.min.y, p.z) : p; } }
        // The host sets the base fields on the inactive clone; activation computes the stats and fills health.
        void Awake() { RecalculateStats(); var h = healthComponent; if (h) h.health = maxHealth; }
        void OnEnable() => instances.Add(this);
        void OnDisable() => instances.Remove(this);
        void FixedUpdate()
        {
            aimTimer -= Time.fixedDeltaTime;
            if (timedBuffs.RemoveAll(b => (b.timer -= Time.fixedDeltaTime) <= 0) > 0) RecalculateStats();
        }
        /// <summary>
        /// Only level scales health, regen and damage here, and Slow50 is the only buff counted;
        /// the game also applies items and many other buffs.
        /// </summary>
        public void RecalculateStats()
        {
            float l = level - 1;
            maxHealth = baseMaxHealth + levelMaxHealth * l; regen = baseRegen + levelRegen * l; damage = baseDamage + levelDamage * l;
            armor = baseArmor; attackSpeed = baseAttackSpeed; crit = baseCrit; jumpPower = baseJumpPower;
            moveSpeed = baseMoveSpeed * (HasBuff(RoR2Content.Buffs.Slow50) ? .5f : 1f);
        }
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            var t = timedBuffs.Find(b => ReferenceEquals(b.buffDef, buffDef));
            if (t != null) t.timer = Mathf.Max(t.timer, duration); else timedBuffs.Add(new TimedBuff { buffDef = buffDef, timer = duration });
            RecalculateStats();
        }
        public bool HasBuff(BuffDef buffDef) => timedBuffs.Exists(b => ReferenceEquals(b.buffDef, buffDef));
        public IEnumerable<string> ActiveBuffs() => timedBuffs.Select(b => b.buffDef.name).ToArray();
        public void SetAimTimer(float duration) => aimTimer = duration;
        public bool RollCrit() => Random.value * 100f < crit;
    }

    public struct ProcChainMask { }
    public enum DamageType { Generic = 0 }
    public class DamageInfo
    {
        public GameObject attacker, inflictor;
        public float damage, procCoefficient = 1;
        public bool crit;
        public Vector3 position;
        public DamageType damageType;
    }
    public class HealthComponent : MonoBehaviour
    {
        public float health;
        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body ? body.maxHealth : 0;
        /// <summary>
        /// Health alone here; the game's combinedHealth also counts shield and barrier.
        /// </summary>
        public float combinedHealth => health;
        public bool alive => health > 0;
        // Crits double; armour a scales damage by 100 / (100 + a).
        public void TakeDamage(DamageInfo damageInfo)
        {
            // There is no shield, barrier or death handling: health just stops at 0, and the body
            // stays in the instance list, although BulletAttack skips it once it is no longer
            // alive.
            if (!alive) return;
            float a = body ? body.armor : 0;
            health = Mathf.Max(0, health - damageInfo.damage * (damageInfo.crit ? 2 : 1) * (a >= 0 ? 100f / (100f + a) : 2f - 100f / (100f - a)));
        }
        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive || amount <= 0) return 0;
            float before = health; health = Mathf.Max(health, Mathf.Min(fullHealth, health + amount)); return health - before;
        }
        void FixedUpdate() { if (alive && body && health < fullHealth) health = Mathf.Min(fullHealth, health + body.regen * Time.fixedDeltaTime); }
    }
    public class GlobalEventManager
    {
        public static readonly GlobalEventManager instance = new GlobalEventManager();
        /// <summary>
        /// Both bodies are empty, so no on-hit item effects run; the game's handlers apply procs
        /// here.
        /// </summary>
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) { }
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) { }
    }
    public class SetStateOnHurt : MonoBehaviour
    {
        public float stunRemaining;
        /// <summary>
        /// Only records the time left; the game's SetStun puts the body into a stun entity state.
        /// </summary>
        public void SetStun(float duration) => stunRemaining = Mathf.Max(stunRemaining, duration);
        void FixedUpdate() => stunRemaining = Mathf.Max(0, stunRemaining - Time.fixedDeltaTime);
    }

    public class HurtBox : MonoBehaviour { public Collider collider; public HealthComponent healthComponent; }
    public class HurtBoxGroup : MonoBehaviour { public HurtBox[] hurtBoxes = new HurtBox[0]; public HurtBox mainHurtBox; }

    public class BullseyeSearch
    {
        public enum SortMode { Distance, Angle }
        public CharacterBody viewer;
        public Vector3 searchOrigin, searchDirection;
        public float maxDistanceFilter = float.MaxValue, maxAngleFilter = 180;
        public bool filterByLoS = true;
        public SortMode sortMode = SortMode.Distance;
        public TeamMask teamMaskFilter;
        readonly List<(HurtBox box, float distance, float angle)> found = new List<(HurtBox, float, float)>();
        public void RefreshCandidates()
        {
            found.Clear();
            foreach (var b in CharacterBody.readOnlyInstancesList)
            {
                var h = b.mainHurtBox;
                if (!h || !b.teamComponent || !teamMaskFilter.HasTeam(b.teamComponent.teamIndex)) continue;
                var to = h.transform.position - searchOrigin; float d = to.magnitude, a = Vector3.Angle(searchDirection, to);
                if (d > maxDistanceFilter || a > maxAngleFilter) continue;
                if (filterByLoS && d > 0 && Physics.Raycast(searchOrigin, to, out _, d, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) continue;
                found.Add((h, d, a));
            }
        }
        public IEnumerable<HurtBox> GetResults() => found.OrderBy(x => sortMode == SortMode.Angle ? x.angle : x.distance).Select(x => x.box).ToArray();
    }
    public class SphereSearch
    {
        public Vector3 origin;
        public float radius;
        public int mask;
        List<HurtBox> found = new List<HurtBox>();
        public SphereSearch RefreshCandidates()
        {
            found = CharacterBody.readOnlyInstancesList.Select(b => b.hurtBoxGroup).Where(g => g).SelectMany(g => g.hurtBoxes)
                .Where(h => h && h.collider && (mask & 1 << h.gameObject.layer) != 0 && h.collider.bounds.SqrDistance(origin) <= radius * radius).ToList();
            return this;
        }
        public SphereSearch FilterCandidatesByHurtBoxTeam(TeamMask teamMask)
        {
            found.RemoveAll(h => { var b = h.healthComponent ? h.healthComponent.body : null; return !b || !b.teamComponent || !teamMask.HasTeam(b.teamComponent.teamIndex); });
            return this;
        }
        public SphereSearch FilterCandidatesByDistinctHurtBoxEntities() { found = found.GroupBy(h => h.healthComponent).Select(g => g.First()).ToList(); return this; }
        public HurtBox[] GetHurtBoxes() => found.ToArray();
    }
    public class BulletAttack
    {
        /// <summary>
        /// Fire never reads force or hitEffectPrefab, so targets are not pushed and no hit effect
        /// or tracer appears, unlike the game's BulletAttack.
        /// </summary>
        public GameObject owner, weapon, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public float damage, force, radius, maxDistance = 200, procCoefficient = 1, minSpread, maxSpread;
        public bool isCrit;
        public uint bulletCount = 1;
        public int stopperMask = LayerIndex.CommonMasks.bullet;
        // Each bullet is spread by minSpread..maxSpread degrees and damages the first enemy hurt box (grown by radius) before the stopper.
        public void Fire()
        {
            var shooter = owner ? owner.GetComponent<CharacterBody>() : null;
            var enemies = TeamMask.GetUnprotectedTeams(shooter && shooter.teamComponent ? shooter.teamComponent.teamIndex : TeamIndex.None);
            for (uint i = 0; i < bulletCount; i++)
            {
                var aim = aimVector.normalized; var side = Vector3.Cross(aim, Vector3.up); if (side.sqrMagnitude < .01f) side = Vector3.right;
                var dir = Quaternion.AngleAxis(Random.Range(0f, 360f), aim) * (Quaternion.AngleAxis(Random.Range(minSpread, maxSpread), side.normalized) * aim);
                var ray = new Ray(origin, dir); float reach = maxDistance;
                if (Physics.Raycast(ray, out var wall, maxDistance, stopperMask & LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) reach = wall.distance;
                HurtBox hit = null;
                foreach (var b in CharacterBody.readOnlyInstancesList)
                {
                    if (b == shooter || !b.healthComponent || !b.healthComponent.alive || !b.teamComponent || !enemies.HasTeam(b.teamComponent.teamIndex) || !b.hurtBoxGroup) continue;
                    foreach (var h in b.hurtBoxGroup.hurtBoxes)
                    {
                        if (!h || !h.collider) continue;
                        var box = h.collider.bounds; box = new Bounds(box.center, box.size + Vector3.one * (2 * radius));
                        if (box.IntersectRay(ray, out var d) && d <= reach) { hit = h; reach = d; }
                    }
                }
                if (!hit) continue;
                var info = new DamageInfo { attacker = owner, inflictor = weapon, damage = damage, crit = isCrit, procCoefficient = procCoefficient, position = origin + dir * reach };
                hit.healthComponent.TakeDamage(info);
                GlobalEventManager.instance.OnHitEnemy(info, hit.healthComponent.gameObject); GlobalEventManager.instance.OnHitAll(info, hit.healthComponent.gameObject);
            }
        }
    }

    // Presses: PushState raises justPressed on a rising edge; it holds until the end of the next fixed step (this runs last in it).
    [DefaultExecutionOrder(1000)]
    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState { public bool down, justPressed; public void PushState(bool newState) { justPressed |= newState && !down; down = newState; } }
        public ButtonState skill1, skill2, skill3, skill4, interact, jump;
        public Vector3 aimDirection = Vector3.forward, moveVector;
        public Vector3 aimOrigin => transform.position;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
        void FixedUpdate() => skill1.justPressed = skill2.justPressed = skill3.justPressed = skill4.justPressed = interact.justPressed = jump.justPressed = false;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public struct HitGroundInfo { public Vector3 velocity, position; }
        public delegate void HitGroundDelegate(ref HitGroundInfo hitGroundInfo);
        public event HitGroundDelegate onHitGroundAuthority;
        public Vector3 velocity, moveDirection;
        public bool isGrounded;
        public float gravityScale = 1;
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
        // The floor y = 0 is the only ground: walk on it, fall at 30 m/s² times gravityScale above it, land on it.
        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime; var m = Motor; var body = GetComponent<CharacterBody>();
            bool unground = m && m.ungroundTime > 0; if (m) m.ungroundTime -= dt;
            var p = transform.position; float feet = body ? body.footPosition.y - p.y : 0;
            if (isGrounded && (unground || velocity.y > 0 || p.y + feet > .05f)) isGrounded = false;
            if (isGrounded) { var walk = moveDirection * (body ? body.moveSpeed : 0); velocity = new Vector3(walk.x, 0, walk.z); }
            else velocity.y -= 30f * gravityScale * dt;
            p += velocity * dt;
            if (p.y + feet < 0) p.y = -feet;
            transform.position = p;
            if (!isGrounded && !unground && velocity.y <= 0 && p.y + feet <= .001f)
            {
                isGrounded = true;
                var info = new HitGroundInfo { velocity = velocity, position = p + Vector3.up * feet };
                velocity.y = 0;
                onHitGroundAuthority?.Invoke(ref info);
            }
        }
    }
    public class CharacterDirection : MonoBehaviour
    {
        /// <summary>
        /// The model is snapped to this direction every frame; the game's CharacterDirection turns
        /// toward it at a limited turn speed.
        /// </summary>
        public Vector3 forward = Vector3.forward;
        // Turns the model (not the body) to face forward.
        void Update() { var m = GetComponent<ModelLocator>(); if (m && m.modelTransform && forward.sqrMagnitude > .01f) m.modelTransform.rotation = Quaternion.LookRotation(forward); }
    }
    public class ModelLocator : MonoBehaviour { public Transform modelTransform; }
    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo { public Renderer renderer; public Material defaultMaterial; public ShadowCastingMode defaultShadowCastingMode; public bool ignoreOverlays; }
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }
    public class ModelSkinController : MonoBehaviour { }
    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup { }
        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
        /// <summary>
        /// Empty here; the game builds its runtime lookup from the rule groups.
        /// </summary>
        public void GenerateRuntimeValues() { }
    }
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, displayNameToken, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
    }
    /// <summary>
    /// The constructor ignores its arguments, so no catalog tree is built, unlike the game's node,
    /// which keeps its name and parent.
    /// </summary>
    public static class ViewablesCatalog { public class Node { public Node(string name, bool isFolder, Node parent = null) { } } }

    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        SkillFamily _skillFamily;
        /// <summary>
        /// Always the first variant of the family; the game picks the variant from the player's
        /// loadout.
        /// </summary>
        public SkillDef skillDef => _skillFamily && _skillFamily.variants.Length > 0 ? _skillFamily.variants[0].skillDef : null;
        public int stock;
        public float rechargeStopwatch;
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        public float cooldownRemaining => skillDef && stock < maxStock ? Mathf.Max(0, skillDef.baseRechargeInterval - rechargeStopwatch) : 0;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public EntityStateMachine stateMachine => skillDef ? GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == skillDef.activationStateMachineName) : null;
        void Awake() { if (skillDef && skillDef.fullRestockOnAssign) stock = maxStock; }
        void FixedUpdate()
        {
            var d = skillDef; if (!d || stock >= maxStock) return;
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch >= d.baseRechargeInterval) { stock = Mathf.Min(maxStock, stock + d.rechargeStock); rechargeStopwatch = 0; }
        }
        public bool ExecuteIfReady()
        {
            var d = skillDef; if (!d || !d.CanExecute(this)) return false;
            stock -= d.stockToConsume;
            if (d.resetCooldownTimerOnUse) rechargeStopwatch = 0;
            if (d.cancelSprintingOnActivation && characterBody) characterBody.isSprinting = false;
            stateMachine.SetNextState(d.activationState.Instantiate());
            return true;
        }
    }
    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill { public bool enabled; }
        public GenericSkill primary, secondary, utility, special;
        public GenericSkill[] allSkills = new GenericSkill[0];
        public PassiveSkill passiveSkill;
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType;
        [NonSerialized] EntityState current, next;
        public EntityState state => current;
        public void SetNextState(EntityState newState) { newState.outer = this; next = newState; }
        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate() ?? new Idle());
        internal bool CanInterrupt(InterruptPriority priority) { var s = next ?? current; return s == null || s.GetMinimumInterruptPriority() <= priority; }
        // A set state takes over at the machine's next fixed step: the old one's OnExit, then the new one's OnEnter.
        void SetState(EntityState s) { next = null; current?.OnExit(); s.outer = this; current = s; s.OnEnter(); }
        void Start() { if (current == null) SetState(mainStateType.Instantiate() ?? new Idle()); }
        void FixedUpdate() { if (next != null) SetState(next); current?.FixedUpdate(); }
        void Update() => current?.Update();
        void OnDestroy() => current?.OnExit();
    }

    public class InteractionDriver : MonoBehaviour
    {
        static readonly MethodInfo myFixedUpdate = typeof(InteractionDriver).GetMethod(nameof(MyFixedUpdate), BindingFlags.Instance | BindingFlags.NonPublic);
        void FixedUpdate() => Hook.Wrap<InteractionDriver, float>(myFixedUpdate, (d, t) => d.MyFixedUpdate(t))(this, Time.fixedDeltaTime);
        void MyFixedUpdate(float deltaTime)
        {
            var input = GetComponent<InputBankTest>();
            if (!input || !input.interact.justPressed) return;
            var target = FindBestInteractableObject();
            if (target) target.GetComponent<GenericInteraction>().activationCount++;
        }
        /// <summary>
        /// Picks the nearest active GenericInteraction within 3 m of the body, ignoring where it
        /// aims; the game chooses interactables along the aim.
        /// </summary>
        public GameObject FindBestInteractableObject()
        {
            var best = Object.FindObjectsOfType<GenericInteraction>().Where(i => i.isActiveAndEnabled).Select(i => (i, d: Vector3.Distance(i.transform.position, transform.position)))
                .Where(x => x.d <= 3f).OrderBy(x => x.d).FirstOrDefault().i;
            return best ? best.gameObject : null;
        }
    }
    public class GenericInteraction : MonoBehaviour { public int activationCount; }

    public static class PauseManager { public static bool isPaused; }
    public static class AudioManager
    {
        public sealed class VolumeConVar { public float value = 100; }
        public static readonly VolumeConVar cvVolumeMaster = new VolumeConVar(), cvVolumeSfx = new VolumeConVar();
    }
    public static class Language { public static string GetString(string token) => LanguageAPI.Tokens.TryGetValue(token, out var s) ? s : token; }

    public static class LegacyResourcesAPI
    {
        static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue(path, out var g) || !g) cache[path] = g = Build(path);
            return g as T;
        }
        /// <summary>
        /// Only these three paths exist: any other gives null, and the two effect paths give empty
        /// objects with no effect on them, where the game loads its real assets.
        /// </summary>
        static GameObject Build(string path)
        {
            switch (path)
            {
                case "Prefabs/CharacterBodies/CommandoBody": return Commando();
                case "Prefabs/Effects/Tracers/TracerCommandoDefault": case "Prefabs/Effects/ImpactEffects/HitsparkCommando": return Prefab(Path.GetFileName(path), null);
            }
            return null;
        }
        // Prefabs are inactive, so nothing on them wakes or ticks; children are parented before they get components.
        static GameObject Prefab(string name, Transform parent)
        {
            var g = new GameObject(name);
            if (parent) g.transform.SetParent(parent, false); else g.SetActive(false);
            return g;
        }
        static GameObject Commando()
        {
            var g = Prefab("CommandoBody", null);
            var capsule = g.AddComponent<CapsuleCollider>(); capsule.radius = .5f; capsule.height = 2;
            g.AddComponent<KinematicCharacterMotor>();
            g.AddComponent<CharacterBody>(); var health = g.AddComponent<HealthComponent>(); g.AddComponent<TeamComponent>(); g.AddComponent<InputBankTest>();
            g.AddComponent<CharacterMotor>(); g.AddComponent<CharacterDirection>();
            var skills = g.AddComponent<SkillLocator>();
            foreach (var n in new[] { "primary", "secondary" }) g.AddComponent<GenericSkill>().skillName = n;
            skills.allSkills = g.GetComponents<GenericSkill>(); skills.primary = skills.allSkills[0]; skills.secondary = skills.allSkills[1];
            foreach (var (n, t) in new[] { ("Body", typeof(GenericCharacterMain)), ("Weapon", typeof(Idle)) })
            { var m = g.AddComponent<EntityStateMachine>(); m.customName = n; m.mainStateType = new SerializableEntityStateType(t); }
            g.AddComponent<SetStateOnHurt>(); g.AddComponent<InteractionDriver>();
            // The model's origin is at the feet, 1 m below the body's centre.
            var model = Prefab("mdlCommando", g.transform); model.transform.localPosition = Vector3.down;
            g.AddComponent<ModelLocator>().modelTransform = model.transform;
            var characterModel = model.AddComponent<CharacterModel>(); model.AddComponent<ModelSkinController>();
            var material = new Material(Shader.Find("Hopoo Games/Deferred/Standard")) { name = "matCommando" };
            material.SetColor("_Color", Color.white); material.SetTexture("_MainTex", new Texture2D(2, 2, TextureFormat.RGBA32, false));
            material.SetTexture("_NormalTex", new Texture2D(2, 2, TextureFormat.RGBA32, false, true)); material.SetColor("_EmColor", Color.black); material.SetFloat("_EmPower", 0);
            var renderer = Prefab("CommandoMesh", model.transform).AddComponent<SkinnedMeshRenderer>(); renderer.sharedMaterial = material;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = material, defaultShadowCastingMode = ShadowCastingMode.On } };
            var hurt = Prefab("HurtBox", model.transform); hurt.layer = LayerIndex.entityPrecise.intVal; hurt.transform.localPosition = Vector3.up;
            var box = hurt.AddComponent<HurtBox>(); var collider = hurt.AddComponent<CapsuleCollider>(); collider.radius = .5f; collider.height = 2;
            box.collider = collider; box.healthComponent = health;
            var group = model.AddComponent<HurtBoxGroup>(); group.hurtBoxes = new[] { box }; group.mainHurtBox = box;
            return g;
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public InterruptPriority interruptPriority;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval;
        public bool fullRestockOnAssign = true, dontAllowPastMaxStocks, mustKeyPress, isCombatSkill = true, cancelSprintingOnActivation = true, resetCooldownTimerOnUse;
        // mustKeyPress is honoured by the caller (GenericCharacterMain fires such skills on justPressed only).
        public virtual bool CanExecute(GenericSkill skillSlot) => skillSlot.stock >= requiredStock && skillSlot.stateMachine && skillSlot.stateMachine.CanInterrupt(interruptPriority);
    }
    public class SkillFamily : ScriptableObject
    {
        public struct Variant { public SkillDef skillDef; public ViewablesCatalog.Node viewableNode; }
        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2.ContentManagement
{
    public class NamedAssetCollection<T> : List<T> { public void Add(T[] assets) => AddRange(assets); }
    public class ContentPack
    {
        public string identifier { get; set; }
        public readonly NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public readonly NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public readonly NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public readonly NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            dest.bodyPrefabs.AddRange(src.bodyPrefabs); dest.survivorDefs.AddRange(src.survivorDefs); dest.skillDefs.AddRange(src.skillDefs);
            dest.skillFamilies.AddRange(src.skillFamilies); dest.entityStateTypes.AddRange(src.entityStateTypes);
        }
    }
    public class ContentPackLoadArgs { public float progress; public void ReportProgress(float fraction) => progress = fraction; }
    public sealed class LoadStaticContentAsyncArgs : ContentPackLoadArgs { }
    public sealed class GetContentPackAsyncArgs : ContentPackLoadArgs { public readonly ContentPack output = new ContentPack(); }
    public sealed class FinalizeAsyncArgs : ContentPackLoadArgs { }
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }
    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);
        public static event CollectContentPackProvidersDelegate collectContentPackProviders;
        // The game's load: gather the providers once, run each one's three steps to the end, return the packs.
        public static ContentPack[] Collect()
        {
            var providers = new List<IContentPackProvider>(); collectContentPackProviders?.Invoke(providers.Add); collectContentPackProviders = null;
            return providers.Select(p =>
            {
                var args = new GetContentPackAsyncArgs();
                Run(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs())); Run(p.GenerateContentPackAsync(args)); Run(p.FinalizeAsync(new FinalizeAsyncArgs()));
                return args.output;
            }).ToArray();
        }
        static void Run(IEnumerator e) { while (e.MoveNext()) if (e.Current is IEnumerator inner) Run(inner); }
    }
}

namespace RoR2.Networking
{
    // Lash imports this namespace but calls nothing in it.
    static class Nothing { }
}

namespace RoR2.UI
{
    public class SkillIcon : MonoBehaviour
    {
        public GenericSkill targetSkill;
        public TextMeshProUGUI cooldownText;
        void Update() { if (cooldownText) { float c = targetSkill ? targetSkill.cooldownRemaining : 0; cooldownText.text = c > 0 ? Mathf.CeilToInt(c).ToString() : ""; } }
    }
    public class EquipmentIcon : MonoBehaviour { }
    // Shows the key bound to actionName in its label.
    public class InputBindingDisplayController : MonoBehaviour
    {
        static readonly Dictionary<string, string> bindings = new Dictionary<string, string>
        { ["PrimarySkill"] = "M1", ["SecondarySkill"] = "M2", ["UtilitySkill"] = "Shift", ["SpecialSkill"] = "R", ["Interact"] = "E", ["Sprint"] = "Ctrl", ["Info"] = "Tab" };
        public string actionName;
        public TextMeshProUGUI label;
        void Start() => Refresh();
        void Refresh() { if (label) label.text = actionName != null && bindings.TryGetValue(actionName, out var k) ? k : ""; }
    }
    // Stands in for the game's HUD prefab: Awake builds the skill row (four 100x100 slots, 110 apart) and the icons left of it.
    public class HUD : MonoBehaviour
    {
        public GameObject mainContainer, keyItemIcon, sprintIcon, targetBodyObject;
        public SkillIcon[] skillIcons;
        public EquipmentIcon[] equipmentIcons = new EquipmentIcon[0];
        void Awake()
        {
            mainContainer = Rect("MainContainer", transform, Vector2.zero, new Vector2(1920, 1080)).gameObject;
            var row = Rect("SkillIconContainer", mainContainer.transform, new Vector2(600, -460), new Vector2(430, 100));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            var actions = new[] { "PrimarySkill", "SecondarySkill", "UtilitySkill", "SpecialSkill" };
            skillIcons = new SkillIcon[4];
            for (int i = 0; i < 4; i++)
            {
                var slot = Rect("Skill" + (i + 1) + "Root", row, new Vector2(-165 + i * 110, 0), new Vector2(100, 100));
                skillIcons[i] = slot.gameObject.AddComponent<SkillIcon>();
                skillIcons[i].cooldownText = Rect("CooldownText", slot, Vector2.zero, new Vector2(100, 40)).gameObject.AddComponent<TextMeshProUGUI>();
                var key = Rect("SkillKeyText", slot, new Vector2(0, -40), new Vector2(60, 24)).gameObject;
                var binding = key.AddComponent<InputBindingDisplayController>(); binding.actionName = actions[i]; binding.label = key.AddComponent<TextMeshProUGUI>();
            }
            sprintIcon = Rect("SprintCluster", mainContainer.transform, new Vector2(320, -460), new Vector2(100, 100)).gameObject;
            keyItemIcon = Rect("InventoryCluster", mainContainer.transform, new Vector2(210, -460), new Vector2(100, 100)).gameObject;
        }
        static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var r = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            r.SetParent(parent, false); r.anchoredPosition = position; r.sizeDelta = size; return r;
        }
        void Update()
        {
            var s = targetBodyObject ? targetBodyObject.GetComponent<SkillLocator>() : null;
            var slots = new[] { s ? s.primary : null, s ? s.secondary : null, s ? s.utility : null, s ? s.special : null };
            for (int i = 0; i < skillIcons.Length; i++) if (skillIcons[i]) skillIcons[i].targetSkill = slots[i];
        }
    }
}

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill }
    public struct SerializableEntityStateType
    {
        public Type stateType { get; }
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        internal EntityState Instantiate() => stateType == null ? null : (EntityState)Activator.CreateInstance(stateType);
    }
    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;
        protected GameObject gameObject => outer.gameObject;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => GetComponent<InputBankTest>();
        protected HealthComponent healthComponent => GetComponent<HealthComponent>();
        protected SkillLocator skillLocator => GetComponent<SkillLocator>();
        /// <summary>
        /// True whenever a server is running; the game's isAuthority asks whether this machine has
        /// authority over the object.
        /// </summary>
        protected bool isAuthority => NetworkServer.active;
        protected T GetComponent<T>() => outer.GetComponent<T>();
        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual void Update() => age += Time.deltaTime;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }
    public class Idle : EntityState { }
    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1, damageStat;
        public override void OnEnter() { base.OnEnter(); var b = characterBody; if (b) { attackSpeedStat = b.attackSpeed; damageStat = b.damage; } }
        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(outer.transform.position, outer.transform.forward);
        protected bool RollCrit() => characterBody && characterBody.RollCrit();
    }
    public class BaseSkillState : BaseState { }
    // Walks with moveVector, jumps on a jump press, faces the aim (or the walk), and fires skill1..4 from the held buttons.
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            var input = inputBank; var motor = characterMotor; var body = characterBody;
            if (!isAuthority || !input || !body) return;
            if (motor)
            {
                motor.moveDirection = input.moveVector;
                if (input.jump.justPressed && motor.isGrounded) { motor.velocity.y = body.jumpPower; if (motor.Motor) motor.Motor.ForceUnground(.1f); }
            }
            var face = body.aimTimer > 0 || input.moveVector.sqrMagnitude < .01f ? Vector3.ProjectOnPlane(input.aimDirection, Vector3.up) : input.moveVector;
            if (characterDirection && face.sqrMagnitude > .0001f) characterDirection.forward = face.normalized;
            var s = skillLocator; if (!s) return;
            Fire(s.primary, input.skill1); Fire(s.secondary, input.skill2); Fire(s.utility, input.skill3); Fire(s.special, input.skill4);
        }
        static void Fire(GenericSkill skill, InputBankTest.ButtonState button) { if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down)) skill.ExecuteIfReady(); }
        public override void OnExit() { if (characterMotor) characterMotor.moveDirection = Vector3.zero; base.OnExit(); }
    }
}
