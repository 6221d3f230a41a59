/*
 * A feed model whose "elements" relation resolves to its element collection.
 */
using UnityEngine;

namespace SOLBENIX {
  class FeedModel : RestModel<FeedInfo> {
    public Promise<FeedElementCollection> GetElements() {
      return GetRelation<FeedElementCollection, CollectionInfo<FeedElementModel>>("elements");
    }
  }
}
