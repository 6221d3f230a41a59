/*
 * Fetches an outfit's products as a related collection, with a limit equal to the number of
 * entries in info.pids.
 */
using System.Collections.Generic;

namespace SOLBENIX {
    public class OutfitModel : RestModel<OutfitInfo> {
        public Promise<ProductCollection> GetProducts() {
            // For example, 3 entries in pids give a limit of "3".
            var qs = new Dictionary<string, string> { { "limit", info.pids.Count.ToString() } };
            return GetRelation<ProductCollection, CollectionInfo<ProductModel>>("products", qs);
        }
    }
}
