/*
 * Poses a character's bones by hand each frame from the clips in LashMotionBank and writes their
 * local transforms directly. Bind matches the bank's bone names to child transforms and caches
 * their rest pose. Each LateUpdate stacks several layers per bone: a standing idle, an
 * eight-direction run blend, an air loop, a one-shot action started by Play,
 * PlayGroundStrikeFinish or Shoot, and an additive aim tilt. It then eases the result into the
 * cached pose. Bind must be called after the bank is loaded, and LateUpdate returns at once until
 * Bind has run.
 */
using RoR2;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wish.Lash {
    /// <summary>
    /// The order of 100 makes this LateUpdate run after scripts with the default order 0, so these
    /// bone writes come after theirs.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public sealed class LashMotion : MonoBehaviour {
        /// <summary>
        /// Index k is the heading k*45 degrees clockwise from forward, as LateUpdate computes it,
        /// and is spliced into run clip names.
        /// </summary>
        private static readonly string[] Directions = { "n", "ne", "e", "se", "s", "sw", "w", "nw" };
        private CharacterBody body;
        private Transform[] bones;
        /// <summary>
        /// True where Upper holds; these bones take the action, in-air firing and aim layers at
        /// full weight.
        /// </summary>
        private bool[] upper;
        /// <summary>
        /// phase is the shared 0..1 run cycle, idle the seconds that drive looping clips, move the
        /// 0..1 run weight, angle the smoothed heading in degrees; the rest are Time.time stamps.
        /// </summary>
        private float phase, idle, move, angle, fireUntil, actionAt, actionEnd;
        private string action;
        private bool fullAction, wasAir, landingAction;
        /// <summary>
        /// The last pose written per bone, kept as smoothing state and seeded from the rest pose in
        /// Bind.
        /// </summary>
        private Vector3[] positions;
        private Quaternion[] rotations;
        private Vector3[] scales;

        internal void Bind(CharacterBody owner) {
            body = owner;
            // Inactive children are included, and for duplicate names the first transform found
            // wins.
            Dictionary<string, Transform> map = GetComponentsInChildren<Transform>(true).GroupBy(t => t.name).ToDictionary(g => g.Key, g => g.First());
            // Index i matches bone i in clip data; names with no transform stay null and
            // LateUpdate skips them.
            bones = LashMotionBank.Bones.Select(n => { Transform t; return map.TryGetValue(n, out t) ? t : null; }).ToArray();
            upper = bones.Select(t => t && Upper(t)).ToArray();
            positions = bones.Select(t => t ? t.localPosition : Vector3.zero).ToArray();
            rotations = bones.Select(t => t ? t.localRotation : Quaternion.identity).ToArray();
            scales = bones.Select(t => t ? t.localScale : Vector3.one).ToArray();
        }

        private bool Upper(Transform t) {
            if (t.name.StartsWith("weapon")) return true;
            // The walk starts at the bone itself and stops at this component's transform, so spine
            // bones above it don't count.
            for (; t && t != transform; t = t.parent) if (t.name == "spine_1" || t.name == "spine_0") return true;
            return false;
        }

        internal void Play(string name, float duration, bool full = true) {
            if (!LashMotionBank.Clips.ContainsKey(name)) return;
            // For 0.45 s after a ground-strike finish starts, airdrop start/loop and reload
            // requests are dropped so they can't cut the impact short.
            if (landingAction && Time.time < actionAt + .45f && (name == "ability_groundstrike_airdrop_loop" || name == "ability_groundstrike_airdrop_start" || name.Contains("reload"))) return;
            // Play clears landingAction, which is why PlayGroundStrikeFinish sets it only after
            // calling Play.
            action = name; actionAt = Time.time; actionEnd = Time.time + Mathf.Max(.05f, duration); fullAction = full; landingAction = false;
        }
        internal void PlayGroundStrikeFinish(bool aerial = true) {
            LashClip clip = Clip(aerial ? "ability_groundstrike_airdrop_impact" : "ability_groundstrike_legsmash");
            // A repeated call for the same finish while it still runs does not restart it.
            if (landingAction && action == clip.Name && Time.time < actionEnd) return;
            Play(clip.Name, clip.Duration, false); landingAction = true;
        }
        internal void ReleaseFullBody() { fullAction = false; }
        /// <summary>
        /// The 0.22 s window switches the run and stand clips to their firing variants and ends any
        /// ability_ action at once, unless it is a landing.
        /// </summary>
        internal void Shoot() { fireUntil = Time.time + .22f; if (action != null && action.StartsWith("ability_") && !landingAction) actionEnd = Time.time; }
        /// <summary>
        /// If the fallback is also missing, the indexer throws KeyNotFoundException.
        /// </summary>
        private LashClip Clip(string name, string fallback = "primary_stand_idle") { LashClip clip; return LashMotionBank.Clips.TryGetValue(name, out clip) ? clip : LashMotionBank.Clips[fallback]; }

        private void Pose(LashClip c, int bone, float progress, out Vector3 p, out Quaternion q, out Vector3 s) {
            // With 5 frames and progress 1: raw 4, a is capped at 3, b is 4 and mix is 1. This
            // reaches the last frame without reading past it.
            float raw = Mathf.Clamp01(progress) * (c.Frames - 1); int a = Mathf.Min((int)raw, c.Frames - 2), b = a + 1; float mix = raw - a;
            // Values hold 10 floats per frame per bone, frame-major: position xyz, rotation xyzw,
            // scale xyz.
            int ai = (a * bones.Length + bone) * 10, bi = (b * bones.Length + bone) * 10;
            float[] v = c.Values;
            p = Vector3.Lerp(new Vector3(v[ai], v[ai + 1], v[ai + 2]), new Vector3(v[bi], v[bi + 1], v[bi + 2]), mix);
            q = Quaternion.Slerp(new Quaternion(v[ai + 3], v[ai + 4], v[ai + 5], v[ai + 6]), new Quaternion(v[bi + 3], v[bi + 4], v[bi + 5], v[bi + 6]), mix);
            s = Vector3.Lerp(new Vector3(v[ai + 7], v[ai + 8], v[ai + 9]), new Vector3(v[bi + 7], v[bi + 8], v[bi + 9]), mix);
        }

        private void LateUpdate() {
            if (bones == null) return;
            idle += Time.deltaTime;
            Vector3 velocity = body && body.characterMotor ? body.characterMotor.velocity : Vector3.zero; velocity.y = 0f;
            // curve is frame-rate independent smoothing with a 70 ms time constant; at 60 fps it
            // is about 0.21.
            float speed = velocity.magnitude, curve = 1f - Mathf.Exp(-Time.deltaTime / .07f);
            move = Mathf.Lerp(move, Mathf.Clamp01(speed / 3f), curve);
            if (speed > .1f) {
                Vector3 local = transform.InverseTransformDirection(velocity);
                // Heading is updated only above 0.1 speed, so it holds while stopping. 0 means
                // forward and 90 means right.
                angle = Mathf.LerpAngle(angle, Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg, curve);
            }
            // At an angle of -30, Repeat gives 330, sector 7.33, a 7 (nw), b 0 (n) and mix 0.33.
            float sector = Mathf.Repeat(angle, 360f) / 45f; int a = (int)sector % 8, b = (a + 1) % 8; float mix = sector - Mathf.Floor(sector);
            string prefix = body && body.isSprinting ? "primary_sprint_" : Time.time < fireUntil ? "primary_fire_run_" : "primary_run_";
            string suffix = body && body.isSprinting ? "_x" : "";
            LashClip runA = Clip(prefix + Directions[a] + suffix), runB = Clip(prefix + Directions[b] + suffix);
            // At a walking speed of 7.5 with a 0.8 s clip, the rate is 1 and one cycle takes 0.8
            // s. Even when standing still the rate is 0.65, so the phase keeps moving.
            phase = Mathf.Repeat(phase + Time.deltaTime * Mathf.Clamp(speed / (body && body.isSprinting ? 11.2f : 7.5f), .65f, 1.15f) / Mathf.Max(.1f, runA.Duration), 1f);
            LashClip stand = Clip(body ? Time.time < fireUntil ? "primary_stand_fire_idle" : "primary_stand_idle" : "idle_loadout");
            bool air = body && body.characterMotor && !body.characterMotor.isGrounded;
            // A jump on the takeoff frame cancels the landing action, so the next line can start
            // jump_start.
            if (air && !wasAir && landingAction && body.characterMotor.velocity.y > 1f && body.inputBank && body.inputBank.jump.justPressed) { action = null; landingAction = false; }
            if (air && !wasAir && (action == null || Time.time >= actionEnd)) Play("jump_start", .25f);
            if (!air && wasAir) {
                // On touchdown only grapple and jump actions end; other actions keep playing.
                if (action != null && (action.StartsWith("ability_grapple") || action.StartsWith("jump_"))) { action = null; landingAction = false; }
            }
            wasAir = air;
            LashClip airClip = Clip(action != null && action.StartsWith("ability_grapple") ? "ability_grapple_in_air_loop" : "jump_in_air_loop");
            bool playingAction = action != null && Time.time < actionEnd; LashClip cast = playingAction ? Clip(action) : null;
            // castTime can exceed 1 when the requested duration outlasts the clip; Pose clamps it,
            // which holds the last frame.
            float castTime = playingAction ? (Time.time - actionAt) / Mathf.Max(.01f, cast.Duration) : 0f;
            if (playingAction && action.EndsWith("_loop")) castTime = Mathf.Repeat(castTime, 1f);
            // Fades in over the first 0.08 s and out over the last 0.08 s. For a 0.1 s action the
            // peak at 0.05 s is 0.625 × 0.625, about 0.39.
            float castBlend = playingAction ? Mathf.Clamp01((Time.time - actionAt) / .08f) * Mathf.Clamp01((actionEnd - Time.time) / .08f) : 0f;
            float aim = body && body.inputBank ? Mathf.Asin(Mathf.Clamp(body.inputBank.aimDirection.y, -1f, 1f)) * Mathf.Rad2Deg : 0f;
            // An aim of 40 degrees gives a tilt of 0.5; tilt is off during actions.
            float tilt = playingAction ? 0f : Mathf.Clamp01(Mathf.Abs(aim) / 80f);
            LashClip aimFlat = Clip("aim_idle"), aimTilt = Clip(aim >= 0f ? "aim_idle_up" : "aim_idle_down");
            for (int i = 0; i < bones.Length; i++) {
                if (!bones[i]) continue;
                Pose(stand, i, Mathf.Repeat(idle / Mathf.Max(.1f, stand.Duration), 1f), out Vector3 position, out Quaternion rotation, out Vector3 scale);
                Pose(runA, i, phase, out Vector3 ap, out Quaternion aq, out Vector3 asc); Pose(runB, i, phase, out Vector3 bp, out Quaternion bq, out Vector3 bsc);
                position = Vector3.Lerp(position, Vector3.Lerp(ap, bp, mix), move); rotation = Quaternion.Slerp(rotation, Quaternion.Slerp(aq, bq, mix), move); scale = Vector3.Lerp(scale, Vector3.Lerp(asc, bsc, mix), move);
                // In the air the loop replaces the ground layers, but while firing, upper bones
                // use the standing fire idle.
                if (air) { Pose(airClip, i, Mathf.Repeat(idle / Mathf.Max(.1f, airClip.Duration), 1f), out position, out rotation, out scale); if (Time.time < fireUntil && upper[i]) Pose(stand, i, Mathf.Repeat(idle / Mathf.Max(.1f, stand.Duration), 1f), out position, out rotation, out scale); }
                if (playingAction) {
                    // Legs under a normal action yield to running by move. Under a landing they
                    // hold until 0.6 s and hand over to running by 0.9 s.
                    float strength = castBlend * (fullAction || upper[i] ? 1f : landingAction ? 1f - move * Mathf.SmoothStep(0f, 1f, (Time.time - actionAt - .6f) / .3f) : 1f - move);
                    // After 0.65 s of a landing, firing frees the upper body from the action
                    // completely.
                    if (landingAction && upper[i] && Time.time < fireUntil && Time.time - actionAt > .65f) strength = 0f;
                    Pose(cast, i, castTime, out Vector3 cp, out Quaternion cq, out Vector3 cs); position = Vector3.Lerp(position, cp, strength); rotation = Quaternion.Slerp(rotation, cq, strength); scale = Vector3.Lerp(scale, cs, strength);
                }
                if (upper[i] && tilt > .001f) {
                    Pose(aimFlat, i, 0f, out Vector3 fp, out Quaternion fq, out Vector3 fs); Pose(aimTilt, i, 0f, out Vector3 tp, out Quaternion tq, out Vector3 ts);
                    // Applies frame 0 of the up or down clip, as an offset from aim_idle, scaled
                    // by tilt; scale is left untouched.
                    position += (tp - fp) * tilt; rotation *= Quaternion.Slerp(Quaternion.identity, Quaternion.Inverse(fq) * tq, tilt);
                }
                // Landings snap faster, with a 25 ms time constant instead of 70 ms.
                float align = landingAction && playingAction ? 1f - Mathf.Exp(-Time.deltaTime / .025f) : curve;
                positions[i] = Vector3.Lerp(positions[i], position, align); rotations[i] = Quaternion.Slerp(rotations[i], rotation, align); scales[i] = Vector3.Lerp(scales[i], scale, align);
                bones[i].localPosition = positions[i]; bones[i].localRotation = rotations[i]; bones[i].localScale = scales[i];
            }
        }
    }
}
