// The start: does the part of the mod loader and the game (on the stand-in in stubs/) and no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using Wish.Lash;

namespace Lash.Example {
public static class Program {
 public static void Main() {
  var host = new Host(); Console.Write(host.Intro());
  // Host.Run returns null only for quit, which ends the loop; an empty string means the command
  // printed nothing, so nothing is written.
  for (string line; (line = Console.ReadLine()) != null;) { var text = host.Run(line); if (text == null) break; if (text.Length > 0) Console.Write(text); }
  // Runs after the loop whether input ran out or quit was typed.
  host.Quit();
 }
}

/// <summary>
/// The loader's and the game's part: creates the plug-in, collects the content packs, shows the
/// survivor's display, spawns Lash as the local player with a game camera and a HUD, and runs
/// frames at 60 per second with the player's input.
/// </summary>
public sealed class Host {
 /// <summary>
 /// The button names that hold and release accept; Frame reads each of them from Held and pushes it
 /// to the input bank button of the same role.
 /// </summary>
 public static readonly string[] Buttons = { "primary", "secondary", "utility", "special", "interact", "jump" };
 public readonly LashPlugin Plugin; public readonly ContentPack[] Packs; public readonly SurvivorDef Survivor;
 public readonly GameObject Display; public readonly CharacterBody Lash; public readonly Camera Camera; public readonly HUD Hud;
 /// <summary>
 /// Others keeps every body Spawn made, and Show lists only those still alive as objects.
 /// </summary>
 public readonly HashSet<string> Held = new HashSet<string>(); public readonly List<CharacterBody> Others = new List<CharacterBody>();
 /// <summary>
 /// While AimPoint is null, the input bank's aim direction is left as it is; Move is written to the
 /// input bank every frame.
 /// </summary>
 public Vector3? AimPoint; public Vector3 Move;

 public Host() {
  EngineLoop.Reset(); NetworkServer.active = true;
  Plugin = new GameObject("BepInEx Chainloader").AddComponent<LashPlugin>();
  Packs = ContentManager.Collect();
  // The survivor is found by its cached name WishLash. Without it the constructor stops here, so
  // Lash, Display, Camera and Hud stay null, and Intro and Show report that Lash was not
  // registered.
  Survivor = Packs.SelectMany(p => p.survivorDefs).FirstOrDefault(s => s.cachedName == "WishLash");
  if (Survivor == null) return;
  Display = UnityEngine.Object.Instantiate(Survivor.displayPrefab); Display.SetActive(true);
  var body = UnityEngine.Object.Instantiate(Survivor.bodyPrefab); Lash = body.GetComponent<CharacterBody>();
  // Player control and the player team are set before the body is activated.
  Lash.isPlayerControlled = true; Lash.teamComponent.teamIndex = TeamIndex.Player; body.SetActive(true);
  Camera = new GameObject("Game camera").AddComponent<Camera>(); Camera.transform.position = new Vector3(0, 3, -6);
  Hud = new GameObject("HUD").AddComponent<HUD>(); Hud.targetBodyObject = body;
  Frame();
 }

 /// <summary>
 /// One frame: the player's held buttons, aim and movement go into the input bank, then the engine runs.
 /// </summary>
 public void Frame() {
  if (Lash) {
   var input = Lash.inputBank;
   // Every button is pushed every frame, held or not, so a released button reads as up on the next
   // frame.
   input.skill1.PushState(Held.Contains("primary")); input.skill2.PushState(Held.Contains("secondary")); input.skill3.PushState(Held.Contains("utility"));
   input.skill4.PushState(Held.Contains("special")); input.interact.PushState(Held.Contains("interact")); input.jump.PushState(Held.Contains("jump"));
   // The aim is the unit direction from the bank's aim origin to the aim point; a point at the
   // origin gives Unity's zero vector.
   if (AimPoint.HasValue) input.aimDirection = (AimPoint.Value - input.aimOrigin).normalized;
   input.moveVector = Move;
  }
  EngineLoop.Frame(1f / 60f);
 }
 /// <summary>
 /// The frame count is seconds × 60, rounded: 0.5 gives 30 frames, 0.01 gives 1, and 0 or a
 /// negative number gives none.
 /// </summary>
 public void Wait(float seconds) { for (int i = 0, n = Mathf.RoundToInt(seconds * 60); i < n; i++) Frame(); }

 CharacterBody Spawn(TeamIndex team, Vector3 at, float health, bool boss) {
  var o = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"));
  // With levelMaxHealth at 0, the body's maximum health stays at the given value instead of
  // growing with level.
  var b = o.GetComponent<CharacterBody>(); b.teamComponent.teamIndex = team; b.baseMaxHealth = health; b.levelMaxHealth = 0; b.isBoss = boss;
  o.transform.position = at; o.SetActive(true); Others.Add(b); return b;
 }

 /// <summary>
 /// Runs one command line; returns what it prints, or null on quit.
 /// </summary>
 public string Run(string line) {
  // The line is split on any whitespace. A blank line, or one whose first word starts with #,
  // prints nothing.
  var w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries); if (w.Length == 0 || w[0].StartsWith("#")) return "";
  // F reads word i as an invariant-culture float and falls back when the word is missing. A word
  // that is not a number throws.
  float F(int i, float fallback = 0) => i < w.Length ? float.Parse(w[i], CultureInfo.InvariantCulture) : fallback;
  // Words 1 to 3 are x, y and z, and each missing one is 0.
  Vector3 P() => new Vector3(F(1), F(2), F(3));
  switch (w[0]) {
   // The motor is moved directly to the point and its velocity is cleared, so Lash does not keep
   // earlier momentum.
   case "lash": Lash.characterMotor.Motor.SetPosition(P(), true); Lash.characterMotor.velocity = Vector3.zero; break;
   // Usage is monster x y z [health] [boss]; for example, "monster 0 0 5 250 boss" spawns a
   // 250-health boss, and health defaults to 100.
   case "monster": Spawn(TeamIndex.Monster, P(), F(4, 100), w.Length > 5 && w[5] == "boss"); break;
   case "ally": Spawn(TeamIndex.Player, P(), F(4, 100), false); break;
   case "interactable": new GameObject("Interactable").AddComponent<GenericInteraction>().transform.position = P(); break;
   case "aim": AimPoint = P(); break;
   // The two numbers become the x and z of a flat move vector, with y always 0.
   case "move": Move = new Vector3(F(1), 0, F(2)); break;
   // Held is a set, so holding twice adds nothing, and releasing a button that is not held has no
   // effect.
   case "hold": case "release": if (!Buttons.Contains(w[1])) return "unknown button " + w[1] + "\n"; if (w[0] == "hold") Held.Add(w[1]); else Held.Remove(w[1]); break;
   // The key name is matched to a KeyCode ignoring case, and one frame runs so the press is seen.
   case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frame(); break;
   case "wait": Wait(F(1)); break;
   case "show": return Show();
   case "quit": return null;
   default: return "unknown command " + w[0] + "\n";
  }
  return "";
 }

 /// <summary>
 /// The character-select screen: the survivor's names and description, and its display model.
 /// </summary>
 public string Intro() {
  if (Survivor == null) return "Lash was not registered\n";
  return Language.GetString(Survivor.displayNameToken) + ", " + Language.GetString(Lash.subtitleNameToken) + "\n" + Language.GetString(Survivor.descriptionToken) + "\n"
   + "skills: " + string.Join(", ", Lash.GetComponents<GenericSkill>().Select(k => Language.GetString(k.skillDef.skillNameToken))) + "\n"
   + "display " + Display.name + ": " + Display.GetComponentsInChildren<Renderer>(true).Length + " renderers\n";
 }
 /// <summary>
 /// Each component has two decimals and an invariant dot; for example, (1, 2.5, -0.25) becomes
 /// "(1.00, 2.50, -0.25)".
 /// </summary>
 static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);
 static string Body(CharacterBody b) {
  var h = b.healthComponent; var s = new StringBuilder();
  // A body without a character motor shows a zero velocity.
  s.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} at {2} velocity {3} health {4:0.0}/{5:0.0}", b.teamComponent.teamIndex, b.name, V(b.transform.position), V(b.characterMotor ? b.characterMotor.velocity : Vector3.zero), h.health, h.fullHealth);
  if (!h.alive) s.Append(" dead"); if (b.isBoss) s.Append(" boss");
  foreach (var buff in b.ActiveBuffs()) s.Append(" buff ").Append(buff);
  // The stun part appears only while SetStateOnHurt is present and time remains.
  var stun = b.GetComponent<SetStateOnHurt>(); if (stun && stun.stunRemaining > 0) s.AppendFormat(CultureInfo.InvariantCulture, " stunned {0:0.00}s", stun.stunRemaining);
  return s.ToString();
 }

 /// <summary>
 /// What a player would see this frame.
 /// </summary>
 public string Show() {
  var s = new StringBuilder();
  if (!Lash) return "Lash was not registered\n";
  var c = Lash.GetComponent<LashController>();
  s.AppendLine(Body(Lash) + string.Format(" ammo {0}{1}", c.Ammo, c.Reloading ? " reloading" : ""));
  // Each state machine is listed as its custom name and its current state's type, or none.
  s.AppendLine("  machines: " + string.Join(", ", Lash.GetComponents<EntityStateMachine>().Select(m => m.customName + "=" + (m.state == null ? "none" : m.state.GetType().Name))));
  s.AppendLine("  skills: " + string.Join(", ", Lash.GetComponents<GenericSkill>().Select(k => string.Format(CultureInfo.InvariantCulture, "{0} stock {1} cooldown {2:0.00}", k.skillName, k.stock, k.cooldownRemaining))));
  foreach (var b in Others) if (b) s.AppendLine(Body(b));
  // Draws are grouped by mesh name, and each group's quads are its vertex counts divided by 4 and
  // summed; for example, two 40-vertex meshes give 20 quads.
  foreach (var d in Graphics.Draws.GroupBy(d => d.mesh.name)) s.AppendLine("effect " + d.Key + ": " + d.Sum(x => x.mesh.vertexCount / 4) + " quads");
  // Only active line renderers are listed, each with its first and last point.
  foreach (var l in UnityEngine.Object.FindObjectsOfType<LineRenderer>()) if (l.gameObject.activeInHierarchy) s.AppendLine("line " + l.name + ": " + l.positionCount + " points from " + V(l.GetPosition(0)) + " to " + V(l.GetPosition(l.positionCount - 1)));
  foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>()) if (a.isPlaying) s.AppendLine(string.Format(CultureInfo.InvariantCulture, "sound {0} volume {1:0.000}", a.clip.name, a.volume));
  // Skill icons are ordered left to right by x. Each shows its skill name or "-", its cooldown
  // text in parentheses when there is any, and its key binding in brackets.
  s.AppendLine("hud: " + string.Join(" ", Hud.GetComponentsInChildren<SkillIcon>(true).Where(i => i.gameObject.activeInHierarchy)
   .OrderBy(i => i.transform.position.x).Select(i => (i.targetSkill ? i.targetSkill.skillName : "-") + (i.cooldownText && i.cooldownText.text.Length > 0 ? "(" + i.cooldownText.text + ")" : "")
   + (i.GetComponentInChildren<InputBindingDisplayController>() is InputBindingDisplayController k ? "[" + k.label.text + "]" : ""))));
  // The ammo label is searched among inactive children too, but it is printed only while it is
  // active.
  var ammo = Hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).FirstOrDefault(t => t.name == "LashAmmo");
  if (ammo && ammo.gameObject.activeInHierarchy) s.AppendLine("hud ammo: " + ammo.text);
  return s.ToString();
 }

 /// <summary>
 /// The game destroys the plug-in when it quits.
 /// </summary>
 public void Quit() { if (Plugin) UnityEngine.Object.DestroyImmediate(Plugin.gameObject); }
}
}
