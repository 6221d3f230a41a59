/*
 * Wraps AssetLoader as a one-shot component. The first Load call loads into this GameObject, shows
 * a loading icon beneath it while pending, and settles assetPromise with the result.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
public class LocalAssetLoader : MonoBehaviour {
  [NonSerialized] public Promise<AssetInfo> assetPromise;

  private bool loadCalled = false;

  /// <summary>
  /// assetPromise exists from construction, so other code can subscribe before Load is called.
  /// </summary>
  public LocalAssetLoader() {
    this.assetPromise = new Promise<AssetInfo>();
  }

  /// Loads an asset given a URL 
  public Promise<AssetInfo> Load(Uri url, LoadOptions options = null) {
    return InternalLoad(() => AssetLoader.Load(url, gameObject, options));
  }

  /// Loads a user given a user model 
  public Promise<AssetInfo> Load(UserModel userModel, LoadOptions options = null) {
    return InternalLoad(() => AssetLoader.Load(userModel, gameObject, options));
  }

  /// Loads an outfit given an outfit model 
  public Promise<AssetInfo> Load(OutfitModel outfitModel, LoadOptions options = null) {
    return InternalLoad(() => AssetLoader.Load(outfitModel, gameObject, options));
  }

  private Promise<AssetInfo> InternalLoad(Func<Promise<AssetInfo>> func) {

    // Any later call, even after the first load has finished, gets a promise rejected with LAL-01.
    if (loadCalled) {
      return Promise<AssetInfo>.Err(
          new Error("Cannot load an asset because one is already loading.", "LAL-01"));
    } else {
      loadCalled = true;
    }

    var loadingIcon = (GameObject)Instantiate(Resources.Load("LoadingIcon"));
    // The icon is destroyed on both success and failure.
    loadingIcon.transform.SetParent(this.transform, false);

    func().Match(
        delegate (AssetInfo asset) {
          this.assetPromise.Accept(asset);
          Destroy(loadingIcon);
        },
        delegate (Error err)
        {
          this.assetPromise.Reject(err);
          Destroy(loadingIcon);
        });

    return this.assetPromise;
  }
}
}
