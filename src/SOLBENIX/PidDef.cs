/*
 * Holds a single string field, PidString, and no other members.
 */
namespace SOLBENIX {
    public class PidDef {
        public string PidString;
    }
}
