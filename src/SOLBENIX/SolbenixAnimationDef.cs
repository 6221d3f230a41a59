using System.Collections.Generic;

namespace SOLBENIX {
    /// <summary>
    /// A parsed animation: skeletal (bone tracks) or morph (morph target tracks), each track kept
    /// under its name; a later track with the same name replaces the earlier one.
    /// </summary>
    public class SolbenixAnimationDef {
        public bool isSkeletal { get; private set; }
        public string sourceUrl;
        private Dictionary<string, AnimationTrack> tracks = new Dictionary<string, AnimationTrack>();

        public SolbenixAnimationDef(bool isSkeletal) {
            this.isSkeletal = isSkeletal;
        }

        public void AddTrack(AnimationTrack track) {
            tracks[track.name] = track;
        }

        public Dictionary<string, AnimationTrack> GetTracks() {
            return tracks;
        }
    }
}
