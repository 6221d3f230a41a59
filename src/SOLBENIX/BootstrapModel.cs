using System;
using UnityEngine;

namespace SOLBENIX {
  class BootstrapModel : RestModel<BootstrapInfo> {
    /// <summary>
    /// The signed-in user.
    /// </summary>
    internal Promise<UserModel> GetUser() {
      return GetRelation<UserModel, UserInfo>("user");
    }

    /// <summary>
    /// Uploads the image as a PNG to the user's photos.
    /// </summary>
    internal Promise<PhotoModel> PostPhoto(Texture2D image) {
      var post = new PhotoPostData() {
        imageData = Convert.ToBase64String(image.EncodeToPNG())
      };
      return ServiceProvider.Get().restCache.Post<PhotoModel, PhotoInfo, PhotoPostData>(relations["photos"], post, true);
    }
  }
}
