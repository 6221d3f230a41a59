using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLBENIX.JSON;

namespace SOLBENIX {
  /// <summary>
  /// Loads the web API's resources through the token chain and keeps each by model type and URL,
  /// so a relation is fetched once until a POST changes it or the user disconnects.
  /// </summary>
  internal class RestCache {
    Dictionary<(Type, Uri), object> models = new Dictionary<(Type, Uri), object>();

    public Promise<TModel> Get<TModel, TInfo>(Uri url) where TModel : RestEndpoint<TInfo>, new() {
      var key = (typeof(TModel), url);
      object model;
      if (!models.TryGetValue(key, out model)) {
        var promise = ServiceProvider.Get().jsonLoader.Load<TModel>(url);
        models[key] = model = promise;
        // A failed load is not kept, so a later call tries again.
        promise.MatchErr((error) => models.Remove(key));
      }
      return (Promise<TModel>)model;
    }

    /// <summary>
    /// POSTs body as JSON to url and reads the reply as the new resource. With invalidate, the POST
    /// adds to the list at url, so its kept pages (any query) are dropped once it succeeds.
    /// </summary>
    public Promise<TModel> Post<TModel, TInfo, TPost>(Uri url, TPost body, bool invalidate)
        where TModel : RestEndpoint<TInfo>, new() {
      var headers = new Dictionary<string, string> { { "content-type", "application/json" } };
      var response = ServiceProvider.Get().http.Post(url, Encoding.UTF8.GetBytes(ObjectParser.Save(body)), headers, null);
      if (invalidate) {
        response.MatchVal((r) => {
          foreach (var key in models.Keys.Where(k => k.Item2.GetLeftPart(UriPartial.Path) == url.GetLeftPart(UriPartial.Path)).ToList()) {
            models.Remove(key);
          }
        });
      }
      return ServiceProvider.Get().jsonLoader.Load<TModel>(response, url);
    }

    public void Clear() {
      models.Clear();
    }
  }
}
