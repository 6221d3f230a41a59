/*
 * Built form of an action: its name, the effect ids it plays, and playback flags; loop starts on,
 * others off.
 */
using System.Collections.Generic;

namespace SOLBENIX
{
    public class ActionDefObj
    {
        public string name;
        public List<string> effectIds;
        public bool loop = true;
        public bool randomize = false;
        public bool hasSkeletal = false;
        public bool hasMorph = false;
        public bool hasParticles = false;
    };
}
