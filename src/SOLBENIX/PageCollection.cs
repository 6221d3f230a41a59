/*
 * Generic collection whose collapsed flag is false, for any RestEndpoint model type with a
 * parameterless constructor.
 */
namespace SOLBENIX {
    class PageCollection<ModelT, InfoT> : RestCollection<ModelT, InfoT> where ModelT : RestEndpoint<InfoT>, new() {
        protected override bool collapsed {
            get {
                return false;
            }
        }
    }
}
