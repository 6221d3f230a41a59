using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Plays an object's actions. Tags name actions: those under "idle" are the object's idle
    /// actions, which loop until stopped; those under "blink" play one at a time at random
    /// intervals while blinks are on. An action plays its effects together: skeletal effects
    /// through legacy clips on this object's Animation, morph effects through the MorphControllers
    /// of this object's meshes (not those of attachments below it, which have their own animator).
    /// </summary>
    public class SolbenixAnimator : MonoBehaviour {
        private const string IdleTag = "idle";
        private const string BlinkTag = "blink";
        private const float MinBlinkInterval = 2.0f;
        private const float MaxBlinkInterval = 6.0f;

        private Dictionary<string, EffectDefObj> effects = new Dictionary<string, EffectDefObj>();
        private Dictionary<string, ActionDefObj> actions = new Dictionary<string, ActionDefObj>();
        private Dictionary<string, List<string>> tags = new Dictionary<string, List<string>>();
        private List<ActionRun> idleRuns = new List<ActionRun>();
        private ActionRun blinkRun;
        private bool autoStartIdles = false;
        private bool blinksActive = false;
        private bool paused = false;
        private float nextBlink = MaxBlinkInterval;

        /// <summary>
        /// One playing action: its time and, per effect, how often the effect's loop section
        /// repeats.
        /// </summary>
        private class ActionRun {
            public ActionDefObj action;
            public float time;
            public float length;
            public Dictionary<EffectDefObj, int> loops = new Dictionary<EffectDefObj, int>();
        }

        public SolbenixAnimator Initialize(bool autoStartIdles, bool autoStartBlinks) {
            this.autoStartIdles = autoStartIdles;
            this.blinksActive = autoStartBlinks;
            this.nextBlink = Random.Range(MinBlinkInterval, MaxBlinkInterval);
            return this;
        }

        public void AddEffectDefObj(EffectDefObj effect) {
            effects[effect.effectId] = effect;
            if (effect.mechAnimClip != null) {
                var animation = GetComponent<Animation>();
                if (animation == null) {
                    animation = gameObject.AddComponent<Animation>();
                }
                animation.AddClip(effect.mechAnimClip, effect.effectId);
            }
        }

        public void AddActionDefObj(ActionDefObj action) {
            actions[action.name] = action;
        }

        /// <summary>
        /// Tag name to action names, added to those already known.
        /// </summary>
        public void AddTags(Dictionary<string, List<string>> newTags) {
            foreach (var kvp in newTags) {
                if (!tags.ContainsKey(kvp.Key)) {
                    tags[kvp.Key] = new List<string>();
                }
                tags[kvp.Key].AddRange(kvp.Value);
            }
        }

        public bool HasIdleActions() {
            return TaggedActions(IdleTag).Count > 0;
        }

        /// <summary>
        /// True while the idle actions run, paused or not.
        /// </summary>
        public bool IsActive() {
            return idleRuns.Count > 0;
        }

        public bool IsPaused() {
            return paused;
        }

        /// <summary>
        /// Freezes or resumes every action where it is, morph effects included.
        /// </summary>
        public void SetPaused(bool paused) {
            this.paused = paused;
            foreach (var morphController in MorphControllers()) {
                morphController.enabled = !paused;
            }
        }

        /// <summary>
        /// Starts the idle actions from the beginning if they are not running, resuming a pause;
        /// false stops them where they are.
        /// </summary>
        public void SetDefaultIdleActions(bool active) {
            if (!active) {
                StopRuns(false);
                return;
            }
            SetPaused(false);
            if (idleRuns.Count == 0) {
                idleRuns = TaggedActions(IdleTag).Select(Begin).ToList();
            }
        }

        /// <summary>
        /// Stops every action and puts the skeleton back in its clips' first pose. Morph effects
        /// already started play out.
        /// </summary>
        public void Reset() {
            StopRuns(true);
            if (blinkRun != null) {
                StopRun(blinkRun, true);
                blinkRun = null;
            }
            SetPaused(false);
        }

        public void SetBlinksActive(bool active) {
            blinksActive = active;
        }

        public bool GetBlinksActive() {
            return blinksActive;
        }

        void Start() {
            if (autoStartIdles && HasIdleActions()) {
                SetDefaultIdleActions(true);
            }
        }

        void Update() {
            if (paused) {
                return;
            }
            float deltaTime = Time.deltaTime;
            foreach (var run in idleRuns) {
                // Idle actions start over when they end, with their loop counts picked again.
                if (Advance(run, deltaTime) && run.action.loop) {
                    Restart(run);
                }
            }
            idleRuns.RemoveAll(run => run.time >= run.length && !run.action.loop);
            if (blinkRun != null) {
                if (Advance(blinkRun, deltaTime)) {
                    blinkRun = null;
                }
            } else if (blinksActive) {
                nextBlink -= deltaTime;
                var blinks = TaggedActions(BlinkTag);
                if (nextBlink <= 0 && blinks.Count > 0) {
                    blinkRun = Begin(blinks[Random.Range(0, blinks.Count)]);
                    nextBlink = Random.Range(MinBlinkInterval, MaxBlinkInterval);
                }
            }
        }

        private List<ActionDefObj> TaggedActions(string tag) {
            if (!tags.ContainsKey(tag)) {
                return new List<ActionDefObj>();
            }
            return tags[tag].Where(name => actions.ContainsKey(name)).Select(name => actions[name]).ToList();
        }

        private IEnumerable<EffectDefObj> Effects(ActionRun run) {
            return run.action.effectIds.Where(id => effects.ContainsKey(id)).Select(id => effects[id]);
        }

        private ActionRun Begin(ActionDefObj action) {
            var run = new ActionRun { action = action };
            Restart(run);
            return run;
        }

        private void Restart(ActionRun run) {
            run.time = 0;
            run.length = 0;
            foreach (var effect in Effects(run)) {
                run.loops[effect] = run.action.randomize ? Random.Range(effect.loopCountMin, effect.loopCountMax + 1) : effect.loopCountMin;
                run.length = Mathf.Max(run.length, EffectLength(effect, run.loops[effect]));
                if (effect.morphTracks.Count > 0) {
                    foreach (var morphController in MorphControllers()) {
                        morphController.PlayEffect(effect);
                    }
                }
            }
            Pose(run);
        }

        /// <summary>
        /// Moves the action on; true once it has reached its end.
        /// </summary>
        private bool Advance(ActionRun run, float deltaTime) {
            run.time = Mathf.Min(run.time + deltaTime, run.length);
            Pose(run);
            return run.time >= run.length;
        }

        /// <summary>
        /// Sets each skeletal effect's clip to the action's time; the Animation samples it.
        /// </summary>
        private void Pose(ActionRun run) {
            var animation = GetComponent<Animation>();
            foreach (var effect in Effects(run).Where(e => e.mechAnimClip != null)) {
                var state = animation[effect.effectId];
                state.enabled = true;
                state.speed = 0;
                state.time = ClipTime(effect, run.loops[effect], run.time);
            }
        }

        private void StopRuns(bool rewind) {
            foreach (var run in idleRuns) {
                StopRun(run, rewind);
            }
            idleRuns.Clear();
        }

        private void StopRun(ActionRun run, bool rewind) {
            var animation = GetComponent<Animation>();
            foreach (var effect in Effects(run).Where(e => e.mechAnimClip != null)) {
                var state = animation[effect.effectId];
                if (rewind) {
                    state.enabled = true;
                    state.time = 0;
                    animation.Sample();
                }
                state.enabled = false;
            }
        }

        /// <summary>
        /// The effect plays to loopEnd, repeats [loopStart, loopEnd) loops more times, then plays
        /// on to its duration.
        /// </summary>
        private static float EffectLength(EffectDefObj effect, int loops) {
            float span = effect.loopEnd - effect.loopStart;
            return effect.duration + (span > 0 ? loops * span : 0);
        }

        private static float ClipTime(EffectDefObj effect, int loops, float time) {
            float span = effect.loopEnd - effect.loopStart;
            if (span <= 0 || loops <= 0 || time < effect.loopEnd) {
                return time;
            }
            float looped = time - effect.loopEnd;
            if (looped < loops * span) {
                return effect.loopStart + looped % span;
            }
            return time - loops * span;
        }

        private IEnumerable<MorphController> MorphControllers() {
            return GetComponentsInChildren<MorphController>().Where(morphController => Owner(morphController.transform) == this);
        }

        private static SolbenixAnimator Owner(Transform t) {
            for (; t != null; t = t.parent) {
                var animator = t.GetComponent<SolbenixAnimator>();
                if (animator != null) {
                    return animator;
                }
            }
            return null;
        }
    }
}
