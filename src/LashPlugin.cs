/*
 * Registers a playable survivor whose body is a clone of the Commando prefab, with its renderers,
 * skins and skills replaced. Awake binds the config entries, then loads files from the plugin
 * folder in a fixed order (motion, audio, icons, effects, attachments). It then registers language
 * tokens and calls Build, which fills the static Body, Display, Survivor, Skills and Families
 * fields. LashContent later copies those statics into the content pack, so they must already be
 * filled when content loading runs. A detour on InteractionDriver lets the Interact button cast
 * Flog, and any exception during Awake is logged and ends setup before the content provider is
 * registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using MonoMod.RuntimeDetour;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;
using Wish.Lash.Native;

namespace Wish.Lash
{
    /// <summary>
    /// The R2API modules are hard dependencies, so BepInEx loads them first; the soft dependency
    /// only orders loading when that plugin is present.
    /// </summary>
    [BepInDependency("com.bepis.r2api")]
    [BepInDependency("com.bepis.r2api.prefab")]
    [BepInDependency("com.bepis.r2api.language")]
    [BepInDependency("wish.deadlock.victor", BepInDependency.DependencyFlags.SoftDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedsSameModVersion)]
    [BepInPlugin(Guid, "Lash", Version)]
    public sealed class LashPlugin : BaseUnityPlugin
    {
        public const string Guid = "wish.deadlock.lash";
        public const string Version = "0.1.15";
        /// <summary>
        /// Set in Awake so static code can reach the running plugin instance.
        /// </summary>
        internal static LashPlugin Instance;
        internal static string DirectoryPath;
        /// <summary>
        /// Filled by Build and read by LashContent; Tracer and Hit are existing game effect
        /// prefabs.
        /// </summary>
        internal static GameObject Body, Display, Tracer, Hit;
        internal static SurvivorDef Survivor;
        /// <summary>
        /// Skill&lt;T&gt; appends one definition and one family per call, so after Build both lists
        /// hold five entries, in the same order.
        /// </summary>
        internal static readonly List<SkillDef> Skills = new List<SkillDef>();
        internal static readonly List<SkillFamily> Families = new List<SkillFamily>();
        /// <summary>
        /// Keyed by lowercase skill key plus "portrait"; Skill&lt;T&gt; looks icons up by its key,
        /// so every skill key needs an entry here.
        /// </summary>
        internal static readonly Dictionary<string, Sprite> Icons = new Dictionary<string, Sprite>();
        internal static Sprite Portrait;
        internal static ConfigEntry<float> AudioVolume, VoiceVolume;
        internal static ConfigEntry<KeyboardShortcut> FlogKey;
        internal static ConfigEntry<bool> FlogInteract, ExtraHud;
        /// <summary>
        /// Kept so OnDestroy can undo the detour.
        /// </summary>
        private Hook interactHook;
        private void Awake()
        {
            Instance = this;
            // All asset paths below are resolved against the folder that holds the plugin
            // assembly.
            DirectoryPath = Path.GetDirectoryName(Info.Location);
            AudioVolume = Config.Bind("Audio", "OriginalSoundVolume", 1f,
                "Original Lash sound volume, scaled by game master/SFX volume.");
            VoiceVolume = Config.Bind("Audio", "AbilityVoiceVolume", 1f,
                "Original spoken ability lines.");
            FlogKey = Config.Bind("Controls", "FlogKeyboard",
                new KeyboardShortcut(KeyCode.F),
                "Extra active ability: Flog.");
            FlogInteract = Config.Bind("Controls", "FlogOnInteract", true,
                "Cast Flog with the bound Interact action only when no interaction target is available. Normal interactions always take priority.");
            ExtraHud = Config.Bind("Display", "ShowFlogIcon", true,
                "Show Flog's original icon, extra binding and cooldown next to the standard skill area.");
            try
            {
                // Each loader throws on a missing or bad file, which jumps to the catch and skips
                // the rest of the setup.
                LashMotionBank.Load(Path.Combine(DirectoryPath, "lash_motion.bin"));
                LashAudio.Load(Path.Combine(DirectoryPath, "audio"));
                foreach (var icon in new[] { "gun", "groundstrike", "grapple", "flog", "deathslam", "portrait" })
                    Icons[icon] = Image(Path.Combine(DirectoryPath, "icons", icon + ".png"));
                // Build reads Portrait for the body's portrait icon, so the icons must be loaded
                // before Build runs.
                Portrait = Icons["portrait"];
                LashEffects.Load(DirectoryPath);
                LashAttachments.Load(Path.Combine(DirectoryPath, "native-attachments.bytes"));
                Tokens();
                // Build must run before LashWhipAssets.Load, which reads the first non-null
                // default material from the finished body's CharacterModel.
                Build();
                LashWhipAssets.Load(DirectoryPath,
                    Body.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().baseRendererInfos
                    .First(x => x.defaultMaterial).defaultMaterial);
                // The detour wraps the game's per-tick interaction update so DriveInteraction runs
                // around every call to it.
                interactHook = new Hook(typeof(InteractionDriver).GetMethod("MyFixedUpdate",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                    new Action<Action<InteractionDriver, float>, InteractionDriver, float>(DriveInteraction));
                // Registered last, so the survivor is only offered to the content manager when
                // every earlier step succeeded.
                ContentManager.collectContentPackProviders += add => add(new LashContent());
                Logger.LogInfo("Lash " + Version + " registered: gun, Ground Strike, Grapple, Flog and Death Slam.");
            }
            catch (Exception e) { Logger.LogError("LASH INITIALIZATION FAILED: " + e); }
        }

        /// <summary>
        /// CheckInteract is queried before the original update and Flog is cast only after it, so
        /// the normal interaction logic runs first on each tick. Bodies without a LashController
        /// simply pass through to the original.
        /// </summary>
        private static void DriveInteraction(Action<InteractionDriver, float> original, InteractionDriver driver, float delta)
        {
            var lash = driver.GetComponent<LashController>();
            bool wasPressed = lash && lash.CheckInteract(driver);
            original(driver, delta);
            if (wasPressed && lash && lash.Flog) lash.Flog.ExecuteIfReady();
        }
        void OnDestroy()
        {
            // The null check covers a failed Awake in which the hook was never created.
            interactHook?.Dispose();
            LashAudio.Shutdown();
        }
        private static Sprite Image(string path)
        {
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // A failed decode throws with the path, and ReadAllBytes throws if the file is
            // missing; either one aborts Awake.
            if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(path))) throw new InvalidDataException(path);
            texture.wrapMode = TextureWrapMode.Clamp;
            // The sprite covers the whole texture, with its pivot at the centre.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        }
        private static void Build()
        {
            var commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            // The third argument registers the clone as a networked prefab, which a player body
            // needs in multiplayer.
            Body = PrefabAPI.InstantiateClone(commando, "WishLashBody", true);
            var b = Body.GetComponent<CharacterBody>();
            b.baseNameToken = "WISH_LASH_NAME";
            b.subtitleNameToken = "WISH_LASH_SUBTITLE";
            b.portraitIcon = Portrait.texture;
            b.bodyColor = new Color(.95f, .63f, .22f);
            b.baseMaxHealth = 160; b.levelMaxHealth = 48; b.baseRegen = 1; b.levelRegen = .2f;
            b.baseDamage = 12; b.levelDamage = 2.4f; b.baseArmor = 10; b.baseMoveSpeed = 7;
            // Immune to fall damage.
            b.baseJumpCount = 1; b.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            var modelRoot = Body.GetComponent<ModelLocator>().modelTransform;
            var model = modelRoot.GetComponent<CharacterModel>();
            // Captured before the renderers are destroyed, because it serves as the template for
            // every new material.
            var commandoMaterial = model.baseRendererInfos.First(x => x.defaultMaterial).defaultMaterial;
            // Commando's skins and renderers are removed so that only the loaded model is drawn on
            // this body.
            foreach (var skin in modelRoot.GetComponents<ModelSkinController>()) UnityEngine.Object.DestroyImmediate(skin);
            foreach (var renderer in modelRoot.GetComponentsInChildren<Renderer>(true)) UnityEngine.Object.DestroyImmediate(renderer);
            // Empty item display rules: no item models are shown on this body.
            var noItems = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            noItems.name = "LashInvisibleItemDisplays";
            noItems.keyAssetRuleGroups = new ItemDisplayRuleSet.KeyAssetRuleGroup[0];
            noItems.GenerateRuntimeValues();
            model.itemDisplayRuleSet = noItems;
            // Per-material settings, looked up by material name to find an optional normal map.
            var materialInfo = Data.Load(Path.Combine(DirectoryPath, "model-materials.bytes"));
            var materials = new Dictionary<string, Material>();
            // The callback caches materials by name, so meshes that share a name also share one
            // Material and its textures.
            var visual = LashModel.Load(Path.Combine(DirectoryPath, "lash_model.bin"), (name, texture) =>
            {
                if (materials.TryGetValue(name, out var material)) return material;
                material = new Material(commandoMaterial);
                material.name = "Lash_" + name;
                // Sparkle materials switch to additive blending (source and destination factors of
                // 1, i.e. One/One) and render in the transparent queue, at 3000.
                if (name.Contains("sparkles"))
                {
                    material.shader = NativeAssets.OutputShader;
                    material.SetFloat("_SrcBlend", 1);
                    material.SetFloat("_DstBlend", 1);
                    material.SetFloat("_SelfIllum", 1);
                    material.SetFloat("_Overbright", 1);
                    material.SetFloat("_AddSelf", 0);
                    material.SetFloat("_RgbAlpha", 0);
                    material.renderQueue = 3000;
                }
                var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                // Only the file name of the given texture path is kept; files are always read from
                // the model-textures folder.
                if (!ImageConversion.LoadImage(tex, File.ReadAllBytes(Path.Combine(DirectoryPath, "model-textures", Path.GetFileName(texture)))))
                    throw new InvalidDataException(texture);
                material.SetTexture("_MainTex", tex);
                var normal = materialInfo[name].S("normal", "");
                if (material.HasProperty("_NormalTex") && normal.Length > 0)
                {
                    // The final true creates a linear texture, as normal maps need, rather than an
                    // sRGB one.
                    var normalTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false, true);
                    if (!ImageConversion.LoadImage(normalTexture, File.ReadAllBytes(
                        Path.Combine(DirectoryPath, "model-textures", normal)))) throw new InvalidDataException(normal);
                    material.SetTexture("_NormalTex", normalTexture);
                }
                // White tint with zero emission leaves the template's own colour and glow out of
                // the look of the textures.
                if (material.HasProperty("_Color")) material.SetColor("_Color", Color.white);
                if (material.HasProperty("_EmColor")) material.SetColor("_EmColor", Color.black);
                if (material.HasProperty("_EmPower")) material.SetFloat("_EmPower", 0);
                // Cached only after every texture has loaded, so a failed load leaves no
                // half-built entry behind.
                materials.Add(name, material);
                return material;
            });
            // Passing false keeps the model's local placement relative to the model root instead
            // of its world position.
            visual.transform.SetParent(modelRoot, false);
            visual.transform.localScale = Vector3.one * .78f;
            foreach (var renderer in visual.GetComponentsInChildren<Renderer>(true))
                renderer.gameObject.layer = LayerIndex.defaultLayer.intVal;
            // Rebuilt from the new renderers; sparkle renderers cast no shadows and skip overlays,
            // so effect overlays only show on the solid mesh.
            model.baseRendererInfos = visual.GetComponentsInChildren<Renderer>(true).Select(r => new CharacterModel.RendererInfo
            {
                renderer = r,
                defaultMaterial = r.sharedMaterial,
                defaultShadowCastingMode = r.name.Contains("sparkles") ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = r.name.Contains("sparkles")
            }).ToArray();
            // Binding to the body gives LashVisual and its motion and attachment parts an owner to
            // follow.
            visual.AddComponent<LashVisual>().Bind(b);
            Body.AddComponent<LashController>();
            var skills = Body.GetComponent<SkillLocator>();
            // The inherited Commando skills are removed so that only the five added below exist on
            // the body.
            foreach (var old in Body.GetComponents<GenericSkill>()) UnityEngine.Object.DestroyImmediate(old);
            // The Body state machine idles in GenericCharacterMain, which LashSkillDef.CanExecute
            // requires before a Body-machine skill can start.
            foreach (var machine in Body.GetComponents<EntityStateMachine>())
                if (machine.customName == "Body")
                    machine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            // The primary is the only skill without mustKeyPress, so holding the button keeps it
            // firing.
            skills.primary = Skill<LashGunSkillDef>("gun", typeof(LashGunState), "Weapon", 0, false);
            skills.secondary = Skill<LashSkillDef>("groundstrike", typeof(LashGroundStrikeState), "Body", 8, true);
            skills.utility = Skill<LashGrappleSkillDef>("grapple", typeof(LashGrappleState), "Body", 12, true);
            skills.special = Skill<LashSkillDef>("deathslam", typeof(LashDeathSlamState), "Body", 45, true);
            // Flog gets a GenericSkill but no locator slot; it is reached through the extra key or
            // Interact binding.
            Skill<LashFlogSkillDef>("flog", typeof(LashFlogState), "Weapon", 10, true);
            // Refresh the skill locator's cached skill array after adding the new skills.
            typeof(SkillLocator).GetField("allSkills", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(skills, Body.GetComponents<GenericSkill>());
            skills.passiveSkill = new SkillLocator.PassiveSkill { enabled = false };
            Tracer = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/TracerCommandoDefault");
            Hit = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/HitsparkCommando");
            // A non-networked copy of the model for the character select screen; Bind(null) gives
            // it no owner body.
            Display = PrefabAPI.InstantiateClone(visual, "WishLashDisplay", false);
            Display.GetComponent<LashVisual>().Bind(null);
            Display.AddComponent<LashMenuVoice>();
            Survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            Survivor.cachedName = "WishLash";
            Survivor.bodyPrefab = Body; Survivor.displayPrefab = Display;
            Survivor.displayNameToken = "WISH_LASH_NAME";
            Survivor.descriptionToken = "WISH_LASH_DESCRIPTION";
            Survivor.outroFlavorToken = "WISH_LASH_OUTRO";
            Survivor.mainEndingEscapeFailureFlavorToken = "WISH_LASH_FAILURE";
            // Sort position 111 sets where the survivor appears in the selection list.
            Survivor.primaryColor = b.bodyColor; Survivor.desiredSortPosition = 111;
        }
        /// <summary>
        /// Builds a skill definition, wraps it in a one-variant family and attaches a new
        /// GenericSkill to Body. Example: key "grapple" gives skillName "WishLash_grapple", tokens
        /// "WISH_LASH_GRAPPLE_NAME" and "_DESC", and isCombatSkill false.
        /// </summary>
        private static GenericSkill Skill<T>(string key, Type state, string machine, float cooldown, bool press=true) where T:SkillDef
        {
            var def = ScriptableObject.CreateInstance<T>();
            def.skillName = "WishLash_" + key; def.name = def.skillName;
            def.skillNameToken = "WISH_LASH_" + key.ToUpperInvariant() + "_NAME";
            def.skillDescriptionToken = "WISH_LASH_" + key.ToUpperInvariant() + "_DESC";
            def.icon = Icons[key]; def.activationState = new SerializableEntityStateType(state);
            def.activationStateMachineName = machine;
            def.interruptPriority = InterruptPriority.Skill; def.baseMaxStock = 1;
            def.baseRechargeInterval = cooldown; def.rechargeStock = 1; def.requiredStock = 1;
            // The gun consumes no stock, so it is never stopped by stock or cooldown;
            // LashGunSkillDef gates it by ammo instead.
            def.stockToConsume = key=="gun" ? 0 : 1; def.fullRestockOnAssign = true;
            def.dontAllowPastMaxStocks = true; def.mustKeyPress = press;
            def.isCombatSkill = key != "grapple"; def.cancelSprintingOnActivation = key=="gun";
            def.resetCooldownTimerOnUse = true;
            var family = ScriptableObject.CreateInstance<SkillFamily>(); family.name = def.skillName + "Family";
            family.variants = new[] { new SkillFamily.Variant { skillDef = def,
                viewableNode = new ViewablesCatalog.Node(def.skillNameToken, false, null) } };
            var skill = Body.AddComponent<GenericSkill>(); skill.skillName = key;
            // The family is written to the private field through reflection; the skill's name is
            // its key.
            typeof(GenericSkill).GetField("_skillFamily", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(skill, family);
            Skills.Add(def); Families.Add(family); return skill;
        }
        private static void Tokens()
        {
            LanguageAPI.Add("WISH_LASH_NAME", "Lash");
            LanguageAPI.Add("WISH_LASH_SUBTITLE", "The Magnificent");
            LanguageAPI.Add("WISH_LASH_DESCRIPTION", "Lash brings his burst-fire gun, aerial slams, grappling whip and Death Slam to Risk of Rain 2.\n\n<style=cIsUtility>Flog is an extra active ability: F on keyboard or Interact when no interaction target is available.</style>\n\nOriginal Deadlock model, animations, icons and audio. Lash takes no fall damage. First playable test; balance adapted for RoR2.");
            LanguageAPI.Add("WISH_LASH_OUTRO", "...and so he left, certain the applause would follow.");
            LanguageAPI.Add("WISH_LASH_FAILURE", "...and so he vanished, blaming everyone else.");
            // These parallel arrays must stay aligned by index, and the uppercased keys must match
            // those Skill<T> builds.
            var keys = new[] { "GUN", "GROUNDSTRIKE", "GRAPPLE", "FLOG", "DEATHSLAM" };
            var names = new[] { "Burst Gun", "Ground Strike", "Grapple", "Flog", "Death Slam" };
            var desc = new[] {
                "Fire a three-shot burst for <style=cIsDamage>75% damage per shot</style>. Holds 29 rounds; reloads automatically in 2.35 seconds when empty.",
                "Dive toward the ground and strike a forward area for <style=cIsDamage>500% damage</style>, gaining damage with height fallen, up to 25 metres.",
                "Grapple a nearby enemy or ally within 30 metres and launch yourself into the air. Requires a visible target.",
                "Whip enemies in front of you for <style=cIsDamage>540% damage</style>. Heal for 16% of damage dealt to monsters. Extra binding: configurable F / Interact (X on Xbox); interactions take priority.",
                "Grab up to 32 enemies in a 35 metre sphere and lift them with you. Aim at the ground marker, then release to pull them in and dive into a slam for <style=cIsDamage>875% damage</style> in a 6 metre area. Bosses take damage without being displaced."};
            for (var i = 0; i < keys.Length; i++)
            { LanguageAPI.Add("WISH_LASH_" + keys[i] + "_NAME", names[i]); LanguageAPI.Add("WISH_LASH_" + keys[i] + "_DESC", desc[i]); }
        }
    }
    /// <summary>
    /// Adds a rule for Body-machine skills: they start only while the body is alive and its state
    /// machine sits idle in GenericCharacterMain, or has no state machine.
    /// </summary>
    public class LashSkillDef:SkillDef
    {
        public override bool CanExecute(GenericSkill slot) { return base.CanExecute(slot) && slot.characterBody && (!slot.stateMachine || slot.stateMachine.state is GenericCharacterMain); }
    }
    public sealed class LashFlogSkillDef:SkillDef
    {
        /// <summary>
        /// Fails when the body has no LashController, and while a cast or reload is running, before
        /// the base cooldown check.
        /// </summary>
        public override bool CanExecute(GenericSkill slot) { var c=slot.characterBody?slot.characterBody.GetComponent<LashController>():null; return c && !c.Casting && !c.Reloading && base.CanExecute(slot); }
    }
    public sealed class LashGunSkillDef:SkillDef
    {
        /// <summary>
        /// Needs ammo left, no reload or cast, and not already firing, so a held button cannot
        /// stack a second gun state.
        /// </summary>
        public override bool CanExecute(GenericSkill slot) { var c=slot.characterBody?slot.characterBody.GetComponent<LashController>():null; return c && c.Ammo>0 && !c.Reloading && !c.Casting && !(slot.stateMachine && slot.stateMachine.state is LashGunState) && base.CanExecute(slot); }
    }
    public sealed class LashGrappleSkillDef:LashSkillDef
    {
        /// <summary>
        /// Adds a targeting check to the base rules; the grapple only starts when LashTargeting.Aim
        /// finds at least one candidate, and that check reruns on every CanExecute call.
        /// </summary>
        public override bool CanExecute(GenericSkill slot)=>base.CanExecute(slot) && LashTargeting.Aim(slot.characterBody,30,30,true).Any();
    }
    public sealed class LashContent:IContentPackProvider
    {
        public string identifier=>"wish.deadlock.lash";
        private readonly ContentPack pack=new ContentPack();
        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // The identifier property is set through reflection, to the same string as the plugin
            // Guid.
            typeof(ContentPack).GetProperty("identifier").SetValue(pack,identifier);
            // Reads the statics filled in Awake; if Awake failed, this provider was never
            // registered.
            pack.bodyPrefabs.Add(new[]{LashPlugin.Body}); pack.survivorDefs.Add(new[]{LashPlugin.Survivor});
            pack.skillDefs.Add(LashPlugin.Skills.ToArray());
            pack.skillFamilies.Add(LashPlugin.Families.ToArray());
            // Every Lash entity state is listed, including the follow-up impact and throw states,
            // so the game can find them by type.
            pack.entityStateTypes.Add(new[]{typeof(LashGunState),typeof(LashGroundStrikeState),typeof(LashGroundStrikeImpactState),
                typeof(LashGrappleState),typeof(LashFlogState),typeof(LashDeathSlamState),typeof(LashDeathSlamThrowState),
                typeof(LashDeathSlamImpactState)});
            args.ReportProgress(1); yield break;
        }
        /// <summary>
        /// The prepared pack is copied into the output that the content manager supplies.
        /// </summary>
        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args){ ContentPack.Copy(pack,args.output); args.ReportProgress(1); yield break; }
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args){ args.ReportProgress(1); yield break; }
    }
    /// <summary>
    /// Ties the loaded model to its owner body, to a LashMotion and LashAttachments on the same
    /// object, and to a muzzle transform used as a firing point.
    /// </summary>
    public sealed class LashVisual:MonoBehaviour
    {
        internal LashMotion Motion;
        internal Transform Muzzle;
        internal CharacterBody Owner;
        internal void Bind(CharacterBody owner)
        {
            // Existing components are reused, so calling Bind again never adds duplicates.
            Owner=owner; Motion=GetComponent<LashMotion>();
            if(!Motion)Motion=gameObject.AddComponent<LashMotion>();
            Motion.Bind(owner);
            var attachments=GetComponent<LashAttachments>();
            if(!attachments)attachments=gameObject.AddComponent<LashAttachments>();
            attachments.Bind(this);
            // Prefers "muzzle_fx" and falls back to "muzzle_flash_1"; Muzzle stays null when
            // neither exists.
            Muzzle=GetComponentsInChildren<Transform>(true).FirstOrDefault(t=>t.name=="muzzle_fx")
                ??GetComponentsInChildren<Transform>(true).FirstOrDefault(t=>t.name=="muzzle_flash_1");
        }
        /// <summary>
        /// Covers copies whose Bind never ran, binding to the stored owner or else to the nearest
        /// CharacterBody above it.
        /// </summary>
        void Start(){ if(!Motion)Bind(Owner?Owner:GetComponentInParent<CharacterBody>()); }
    }
}
