using SOLBENIX.JSON;

namespace SOLBENIX {
class LookModel : RestModel<LookInfo> {
  /// Fetch the ProductCollection for this look.
  /// May make a network request.
  public Promise<ProductCollection> GetProducts() {
    // This resolves the "products" relation, which may require a network request.
    return GetRelation<ProductCollection, CollectionInfo<ProductModel>>("products", null);
  }
}
}
