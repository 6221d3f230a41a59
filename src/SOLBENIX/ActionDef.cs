/*
 * Holds an action's description, type, data source and participants, whose list starts empty, not
 * null.
 */
using System.Collections.Generic;

namespace SOLBENIX
{
    public class ActionDef
    {
        public DataSource dataSource;
        public string description;
        public string type;
        public List<ParticipantDef> participants = new List<ParticipantDef>();
    }
}
