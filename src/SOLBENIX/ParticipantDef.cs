/*
 * Definition of one participant: its participant number, start state, transform, a cap on state
 * changes, and its list of states.
 */
using System.Collections.Generic;

namespace SOLBENIX {
    public class ParticipantDef {
        public int maximumStateChanges;
        public int participant;
        public string startState;
        public TransformDef transform;
        public List<StatesDef> states = new List<StatesDef>();
    }
}
