using System.Collections.Generic;

namespace SOLBENIX {
    /// <summary>
    /// A participant state: the commands run on entering it, e.g.
    /// {"onenter": [{"command": "play", "args": {"effectId": "wave"}}]}.
    /// </summary>
    public class StatesDef {
        public List<StateCommandDef> onenter = new List<StateCommandDef>();
    }

    public class StateCommandDef {
        public string command;
        public StateCommandArgsDef args;
    }

    public class StateCommandArgsDef {
        public string effectId;
    }
}
