/*
 * A collection of outfit models whose collapsed flag is always true.
 */
namespace SOLBENIX {
    public class OutfitCollection : RestCollection<OutfitModel, OutfitInfo> {
        protected override bool collapsed {
            get {
                return true;
            }
        }
    }
}
