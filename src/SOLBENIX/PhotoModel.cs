/*
 * A REST model over PhotoInfo that adds nothing to the RestModel base.
 */
namespace SOLBENIX {
    class PhotoModel : RestModel<PhotoInfo> {
    }
}
