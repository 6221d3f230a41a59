/*
 * A collection of product models whose collapsed flag is always true.
 */
namespace SOLBENIX {
    public class ProductCollection : RestCollection<ProductModel, ProductInfo> {
        protected override bool collapsed {
            get {
                return true;
            }
        }
    }
}
