/*
 * A REST model over ProductInfo that adds nothing to the RestModel base.
 */
namespace SOLBENIX {
    public class ProductModel : RestModel<ProductInfo> {
    }
}
