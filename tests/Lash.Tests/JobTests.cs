/*
 * Drives the Lash plug-in end to end through the example Host. Each test calls Start, which
 * deletes the BepInEx folder, clears the plug-in's static Skills and Families lists and builds a
 * new Host while capturing its console output. The test then feeds text commands through Run and
 * checks bodies, skills, HUD text and the Show dump. Tests share the static plug-in state and the
 * working directory, which is why the assembly turns off parallel test runs. Dispose quits
 * whichever host the last Start made, so a test that restarts mid-way leaves only the newest host
 * to close.
 */
using System;
using System.IO;
using System.Linq;
using EntityStates;
using Lash.Example;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using Wish.Lash;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lash.Tests {
/// <summary>
/// One test a job, each driving the plug-in through the example's host as a player would.
/// </summary>
public class JobTests : IDisposable {
 /// <summary>
 /// host is replaced by each Start. log collects only what is written to the console while a Host
 /// is being built, and a test that starts twice must clear it by hand.
 /// </summary>
 Host host; readonly StringWriter log = new StringWriter();
 /// <summary>
 /// Each test is a fresh start of the game: no config yet, and the plug-in's lists as a new process has them.
 /// </summary>
 Host Start() { if (Directory.Exists("BepInEx")) Directory.Delete("BepInEx", true); LashPlugin.Skills.Clear(); LashPlugin.Families.Clear(); var old = Console.Out; Console.SetOut(log); try { host = new Host(); } finally { Console.SetOut(old); } return host; }
 /// <summary>
 /// Null-conditional, so a test whose Start threw after host was set to null does not fail again in
 /// cleanup.
 /// </summary>
 public void Dispose() => host?.Quit();
 /// <summary>
 /// The folder the plug-in assembly was loaded from, where the Load test finds lash_motion.bin to
 /// move away.
 /// </summary>
 static string Folder => Path.GetDirectoryName(typeof(LashPlugin).Assembly.Location);
 /// <summary>
 /// Tests index Others in the order their monster and ally commands ran, so the third monster made
 /// in GroundStrike is Other(2).
 /// </summary>
 CharacterBody Other(int i) => host.Others[i];
 /// <summary>
 /// Damage taken so far, as full health minus current health; zero for an untouched body.
 /// </summary>
 float Lost(CharacterBody b) => b.healthComponent.fullHealth - b.healthComponent.health;
 /// <summary>
 /// Each line is one Host command, run in order, so a wait advances time after the holds and
 /// releases listed before it.
 /// </summary>
 void Run(params string[] lines) { foreach (var l in lines) host.Run(l); }

 /// <summary>
 /// Checks the registration message and config keys, then restarts without lash_motion.bin. The
 /// failed start must register no content pack and no Lash body.
 /// </summary>
 [Fact] public void Load() {
  Start();
  Assert.Contains("Lash 0.1.15 registered: gun, Ground Strike, Grapple, Flog and Death Slam.", log.ToString());
  var cfg = File.ReadAllText(Path.Combine("BepInEx", "config", "wish.deadlock.lash.cfg"));
  // The true flag lets GetComponentInChildren find a LashVisual on an inactive child.
  Assert.NotNull(LashPlugin.Body.GetComponentInChildren<LashVisual>(true)); Assert.Equal(10, LashWhipAssets.PathPoints.Length);
  foreach (var key in new[] { "OriginalSoundVolume", "AbilityVoiceVolume", "FlogKeyboard", "FlogOnInteract", "ShowFlogIcon" }) Assert.Contains(key, cfg);
  // The first host is quit before the restart so it is not left running once host is overwritten.
  host.Quit();
  var motion = Path.Combine(Folder, "lash_motion.bin"); File.Move(motion, motion + ".away");
  // host is nulled and the log emptied first, so the assertions below see only the failed start's
  // output. The finally puts the file back so later tests still load it.
  try { host = null; log.GetStringBuilder().Clear(); Start(); } finally { File.Move(motion + ".away", motion); }
  Assert.Contains("LASH INITIALIZATION FAILED", log.ToString());
  Assert.Empty(host.Packs); Assert.Null(host.Lash);
 }

 /// <summary>
 /// Expects one content pack holding the body, the survivor, five skill defs, five families and
 /// eight entity state types. The intro text must list Flog after Death Slam.
 /// </summary>
 [Fact] public void Content() {
  Start(); var pack = Assert.Single(host.Packs);
  Assert.Equal("wish.deadlock.lash", pack.identifier);
  Assert.Equal(new[] { LashPlugin.Body }, pack.bodyPrefabs); Assert.Equal(host.Survivor, Assert.Single(pack.survivorDefs));
  Assert.Equal(5, pack.skillDefs.Count); Assert.Equal(5, pack.skillFamilies.Count); Assert.Equal(8, pack.entityStateTypes.Count);
  Assert.StartsWith("Lash, The Magnificent\nLash brings", host.Intro());
  Assert.Contains("skills: Burst Gun, Ground Strike, Grapple, Death Slam, Flog", host.Intro());
 }

 /// <summary>
 /// The monster has 1000 health so it survives the burst. Holding primary for one second must fire
 /// at least six of the 29 rounds. Four more seconds empty the magazine into a reload, and 2.4
 /// seconds after release it is full again.
 /// </summary>
 [Fact] public void BurstGun() {
  Start(); Run("monster 0 1 10 1000", "aim 0 1 10", "hold primary", "wait 1");
  var c = host.Lash.GetComponent<LashController>(); var m = Other(0);
  Assert.InRange(c.Ammo, 0, 29 - 6);
  // Each round spent costs .75 of base damage: with 20 rounds left, the loss is 9 * .75 = 6.75
  // times damage.
  Assert.Equal((29 - c.Ammo) * .75f * host.Lash.damage, Lost(m), 2);
  Assert.Contains("sound lash_weapon_fire_", host.Show());
  Run("wait 4");
  Assert.True(c.Reloading); Assert.Equal(0, c.Ammo); Assert.Contains("hud ammo: Reloading", host.Show());
  Run("release primary", "wait 2.4"); Assert.Equal(29, c.Ammo); Assert.False(c.Reloading);
 }

 /// <summary>
 /// The first strike must hit only the monster five units ahead, for five times damage, and leave
 /// the one behind untouched. After an eight-second wait Lash is moved eleven units up, so the
 /// strike becomes a drop faster than 20 downward. It must land, and the monster below must lose (5
 /// + 10 * .45) = 9.5 times damage, checked to whole units.
 /// </summary>
 [Fact] public void GroundStrike() {
  Start(); Run("monster 0 1 5", "monster 0 1 -5", "aim 0 1 5", "hold secondary", "wait 0.1", "release secondary", "wait 0.5");
  Assert.Equal(5 * host.Lash.damage, Lost(Other(0)), 2); Assert.Equal(0, Lost(Other(1)));
  Run("wait 8", "lash 0 11 0", "monster 0 1 4 1000", "aim 0 1 0", "hold secondary", "wait 0.1", "release secondary", "wait 0.2");
  Assert.True(host.Lash.characterMotor.velocity.y < -20);
  Run("wait 2");
  Assert.True(host.Lash.characterMotor.isGrounded);
  Assert.Equal((5 + 10 * .45f) * host.Lash.damage, Lost(Other(2)), 0);
 }

 /// <summary>
 /// Releasing at empty ground keeps the utility charge and returns the Body machine to
 /// GenericCharacterMain. With an ally ten units ahead the charge is spent, Lash moves upward
 /// faster than 10 and a tether line is shown.
 /// </summary>
 [Fact] public void Grapple() {
  Start(); var utility = host.Lash.skillLocator.utility;
  Run("aim 0 1 10", "hold utility", "wait 0.2", "release utility", "wait 0.1");
  Assert.Equal(1, utility.stock); Assert.IsType<GenericCharacterMain>(Machine("Body").state);
  Run("ally 0 1 10", "hold utility", "wait 0.2", "release utility");
  Assert.Equal(0, utility.stock); Assert.True(host.Lash.characterMotor.velocity.y > 10);
  Assert.Contains("line Lash tether", host.Show());
 }

 /// <summary>
 /// Health starts at 50 so healing is visible. F must hit both monsters and heal 16% of the total
 /// dealt. After the cooldown, interact at an interactable in reach activates it once and leaves
 /// Flog charged. Away from it, interact casts Flog only while FlogInteract is on.
 /// </summary>
 [Fact] public void Flog() {
  Start(); var flog = host.Lash.GetComponent<LashController>().Flog; host.Lash.healthComponent.health = 50;
  Run("monster 0 1 6", "monster 1 1 6", "aim 0 1 6", "key F", "wait 0.5");
  var dealt = Lost(Other(0)) + Lost(Other(1));
  // Two targets at 5.4 each give 10.8 times damage.
  Assert.Equal(2 * 5.4f * host.Lash.damage, dealt, 2);
  // The upper bound allows .6 beyond the expected heal: with damage 12, dealt is 129.6 and health
  // must end between 70.736 and 71.336.
  Assert.InRange(host.Lash.healthComponent.health, 50 + dealt * .16f, 50 + dealt * .16f + .6f);
  Assert.Equal(0, flog.stock);
  Run("wait 10", "interactable 0 1 1", "hold interact", "wait 0.2", "release interact", "wait 0.1");
  Assert.Equal(1, flog.stock); Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<GenericInteraction>()[0].activationCount);
  // Ten units behind the start, so the interactable is out of reach for the next presses.
  Run("lash 0 1 -10", "wait 0.3");
  LashPlugin.FlogInteract.Value = false;
  Run("hold interact", "wait 0.2", "release interact", "wait 0.1"); Assert.Equal(1, flog.stock);
  LashPlugin.FlogInteract.Value = true;
  Run("hold interact", "wait 0.2", "release interact"); Assert.Equal(0, flog.stock);
 }

 /// <summary>
 /// Holding special must lift the ordinary monster above y 3 while the boss stays exactly in place,
 /// with two tether lines and an impact radius line drawn. After release the monster must land
 /// within 3.5 of (0, 0, 14) on the ground plane, take 8.75 times damage and Slow50, and get back
 /// gravity scale 1 with no LashSlamVictim left.
 /// </summary>
 [Fact] public void DeathSlam() {
  Start(); Run("monster 0 1 8 1000", "monster 6 1 4 1000 boss", "aim 0 1 30", "wait 0.2", "hold special", "wait 0.6");
  Transform m = Other(0).transform, boss = Other(1).transform; var bossAt = boss.position;
  Assert.True(m.position.y > 3); Assert.Equal(bossAt, boss.position);
  Assert.Equal(2, host.Show().Split('\n').Count(l => l.StartsWith("line Lash tether")));
  Assert.Contains("line Impact radius", host.Show());
  Run("release special", "wait 2.5");
  var landing = new Vector3(0, 0, 14);
  // Height is dropped so only the horizontal landing spot is compared.
  Assert.True(Vector3.Distance(new Vector3(m.position.x, 0, m.position.z), landing) < 3.5f, "thrown to " + m.position);
  Assert.True(Other(0).HasBuff(RoR2Content.Buffs.Slow50)); Assert.Equal(8.75f * host.Lash.damage, Lost(Other(0)), 2);
  Assert.Equal(1, Other(0).characterMotor.gravityScale); Assert.Null(Other(0).GetComponent<LashSlamVictim>());
  // Only x and z are compared, so vertical movement of the boss passes.
  Assert.Equal(bossAt.x, boss.position.x, 3); Assert.Equal(bossAt.z, boss.position.z, 3);
 }

 /// <summary>
 /// Skill icons must run left to right as primary, secondary, Flog, utility, special. The ammo text
 /// must sit above the first icon at the primary's x. Turning ExtraHud off must remove the Flog and
 /// ammo text and leave evenly spaced icons.
 /// </summary>
 [Fact] public void Hud() {
  Start(); Run("wait 0.5");
  // Finds the icon bound to the given skill, inactive ones included; First throws if none is
  // bound.
  float X(GenericSkill s) => host.Hud.GetComponentsInChildren<SkillIcon>(true).First(i => i.targetSkill == s).transform.position.x;
  var k = host.Lash.skillLocator; var flog = host.Lash.GetComponent<LashController>().Flog;
  var order = new[] { k.primary, k.secondary, flog, k.utility, k.special }.Select(X).ToArray();
  Assert.Equal(order.OrderBy(x => x), order);
  var show = host.Show(); Assert.Contains("flog[E]", show); Assert.Contains("hud ammo: 29 / 29", show);
  var ammo = host.Hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).First(t => t.text == "29 / 29").transform.position;
  Assert.Equal(X(k.primary), ammo.x, 1); Assert.True(ammo.y > host.Hud.skillIcons[0].transform.position.y);
  LashPlugin.ExtraHud.Value = false; Run("wait 0.1");
  Assert.DoesNotContain("flog[", host.Show()); Assert.DoesNotContain("hud ammo", host.Show());
  var row = host.Hud.skillIcons.Select(i => i.transform.position.x).ToArray();
  // The first three gaps between icons must match to three places.
  Assert.Equal(row[1] - row[0], row[2] - row[1], 3); Assert.Equal(row[1] - row[0], row[3] - row[2], 3);
 }

 /// <summary>
 /// Both the in-game body and the display model must carry exactly the two skinned materials and a
 /// LashVisual with a muzzle. The head bone, pushed five units up, must be back within .01 of rest
 /// after half a second of running.
 /// </summary>
 [Fact] public void ModelAndMotion() {
  Start();
  foreach (var o in new[] { host.Lash.gameObject, host.Display }) {
   var renderers = o.GetComponentsInChildren<SkinnedMeshRenderer>(true);
   Assert.Equal(new[] { "Lash_body", "Lash_sparkles" }, renderers.Select(r => r.sharedMaterial.name).OrderBy(n => n));
   Assert.NotNull(o.GetComponentInChildren<LashVisual>(true).Muzzle);
  }
  var head = host.Lash.GetComponentsInChildren<Transform>(true).First(t => t.name == "head"); var rest = head.localPosition;
  head.localPosition += Vector3.up * 5; Run("wait 0.5");
  Assert.True(Vector3.Distance(rest, head.localPosition) < .01f);
 }

 /// <summary>
 /// Firing must spawn a muzzle flash and a tracer. Three seconds after release no LashNativeActor
 /// may remain and Show may list no effect. Casting Flog must draw the energy core line and the
 /// cast effect.
 /// </summary>
 [Fact] public void Effects() {
  Start(); Run("monster 0 1 10", "aim 0 1 10", "hold primary", "wait 0.05");
  var show = host.Show(); Assert.Contains("effect Lash lash_muzzle_flash", show); Assert.Contains("effect Lash lash_tracer", show);
  Run("release primary", "wait 3");
  Assert.Empty(UnityEngine.Object.FindObjectsOfType<LashNativeActor>()); Assert.DoesNotContain("effect", host.Show());
  Run("key F", "wait 0.1"); Assert.Contains("line Flog energy core", host.Show()); Assert.Contains("effect Lash lash_flog_cast", host.Show());
 }

 /// <summary>
 /// Start must leave a menu-select source at .85 volume. The finally restores the master volume to
 /// 100 so a failed assertion cannot leave the static setting at 50 for later tests.
 /// </summary>
 [Fact] public void Audio() {
  Start();
  Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip.name.StartsWith("lash_menu_select_") && Math.Abs(a.volume - .85f) < 1e-4);
  AudioManager.cvVolumeMaster.value = 50;
  try {
   Run("aim 0 1 10", "hold primary", "wait 0.05");
   // At master volume 50 the first fire sound must report volume .275.
   Assert.Contains("sound lash_weapon_fire_01 volume 0.275", host.Show());
   var c = host.Lash.GetComponent<LashController>(); c.Voice(1); c.Voice(2);
   // Two Voice calls in a row must leave just one lash_use_power source.
   Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip.name.StartsWith("lash_use_power"));
   // A clip name that was never loaded must add no AudioSource.
   var count = UnityEngine.Object.FindObjectsOfType<AudioSource>().Length; LashAudio.Play(host.Lash.gameObject, "lash_unknown", 1);
   Assert.Equal(count, UnityEngine.Object.FindObjectsOfType<AudioSource>().Length);
  } finally { AudioManager.cvVolumeMaster.value = 100; }
 }

 /// <summary>
 /// After Quit no AudioSource may still be playing, and interact must no longer cast Flog, so its
 /// charge stays at 1.
 /// </summary>
 [Fact] public void Unload() {
  Start(); var flog = host.Lash.GetComponent<LashController>().Flog; host.Quit();
  Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying);
  Run("hold interact", "wait 0.2", "release interact"); Assert.Equal(1, flog.stock);
 }

 /// <summary>
 /// Picks a state machine by custom name; First throws if none matches.
 /// </summary>
 EntityStateMachine Machine(string name) => host.Lash.GetComponents<EntityStateMachine>().First(m => m.customName == name);
 /// <summary>
 /// Writes state and reads the bytes into the fresh copy, so the checks see only fields that
 /// crossed the wire.
 /// </summary>
 static T RoundTrip<T>(EntityState state, T copy) where T : EntityState { var w = new NetworkWriter(); state.OnSerialize(w); copy.OnDeserialize(new NetworkReader(w.ToArray())); return copy; }

 /// <summary>
 /// Every Lash state with fields must survive a round trip, including GameObject target arrays that
 /// must come back as the same monsters. A stream holding only the byte 33 must make
 /// LashDeathSlamState throw InvalidOperationException.
 /// </summary>
 [Fact] public void Network() {
  Start(); Run("monster 0 1 8", "monster 3 1 8");
  var targets = host.Others.Select(b => b.gameObject).ToArray(); var v = new Vector3(1, 2, 3);
  Assert.Equal(.25f, RoundTrip(new LashGunState { CarryAge = .25f }, new LashGunState()).CarryAge);
  var impact = RoundTrip(new LashGroundStrikeImpactState { Aerial = true, Height = 7, Direction = v }, new LashGroundStrikeImpactState());
  Assert.True(impact.Aerial); Assert.Equal(7, impact.Height); Assert.Equal(v, impact.Direction);
  Assert.Equal(targets, RoundTrip(new LashDeathSlamState { Targets = targets }, new LashDeathSlamState()).Targets);
  var thrown = RoundTrip(new LashDeathSlamThrowState { Targets = targets, Landing = v }, new LashDeathSlamThrowState());
  Assert.Equal(targets, thrown.Targets); Assert.Equal(v, thrown.Landing);
  var slam = RoundTrip(new LashDeathSlamImpactState { Targets = targets, Point = v }, new LashDeathSlamImpactState());
  Assert.Equal(targets, slam.Targets); Assert.Equal(v, slam.Point);
  var w = new NetworkWriter(); w.Write((byte)33);
  Assert.Throws<InvalidOperationException>(() => new LashDeathSlamState().OnDeserialize(new NetworkReader(w.ToArray())));
 }
}
}
