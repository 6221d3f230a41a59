using System;
using System.Collections.Generic;

namespace SOLBENIX {
  /// <summary>
  /// A resource of the web API as the service sends it: {"id": its URL, "info": {..}, "relations":
  /// {name: URL}}. Models are filled by ObjectParser, so these are fields.
  /// </summary>
  public abstract class RestEndpoint<InfoT> {
    public Uri id;
    public InfoT info;
    internal Dictionary<string, Uri> relations;

    /// <summary>
    /// The resource a relation leads to, with the query added; loaded once through the RestCache.
    /// </summary>
    protected Promise<TModel> GetRelation<TModel, TInfo>(string relation, Dictionary<string, string> query = null)
        where TModel : RestEndpoint<TInfo>, new() {
      Uri url;
      if (relations == null || !relations.TryGetValue(relation, out url)) {
        return Promise<TModel>.Err(new Error("Resource " + id + " has no relation " + relation, "RE-1"));
      }
      if (query != null) {
        foreach (var pair in query) {
          url = url.AddQueryParameter(pair.Key, pair.Value);
        }
      }
      return ServiceProvider.Get().restCache.Get<TModel, TInfo>(url);
    }
  }
}
