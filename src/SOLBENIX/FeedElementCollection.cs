/*
 * Posts a photo to a collapsed feed collection after the user confirms it in a UI. PostImage
 * scales large images down, shows a FeedUI prefab and waits for OK or Cancel. On confirmation, it
 * uploads the photo through the bootstrap model and then posts a "photo" feed element that
 * references the photo's id through the REST cache. The UI object is destroyed on both
 * confirmation and error.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX {
	public class FeedElementCollection : RestCollection<FeedElementModel, FeedElementInfo> {
    protected override bool collapsed {
      get { return true; }
    }

		public Promise<FeedElementModel> PostImage(Texture2D image) {
      // Images whose longer side is over 1024 pixels are resampled so that side becomes 1024, e.g.
      // 2048x1536 gives scale 0.5 and 1024x768.
      if (Mathf.Max(image.width, image.height) > 1024) {
        float scale = image.width > image.height ? 1024f / image.width : 1024f / image.height;
        int scaleWidth = Mathf.FloorToInt(image.width * scale);
        int scaleHeight = Mathf.FloorToInt(image.height * scale);
        Texture2D resizedImage = new Texture2D(scaleWidth, scaleHeight);
        for (int x = 0; x < scaleWidth; x++) {
          for (int y = 0; y < scaleHeight; y++) {
            // Each target pixel samples the source bilinearly at the same relative position in the
            // 0 to 1 range.
            resizedImage.SetPixel(x, y, image.GetPixelBilinear((float)x / scaleWidth, (float)y / scaleHeight));
          }
        }
        // Apply uploads the SetPixel changes, which do not take effect on the texture until then.
        resizedImage.Apply();
        image = resizedImage;
      }
      var feedPostGO = MonoBehaviour.Instantiate(Resources.Load<GameObject>("FeedUI"));
      var feedPostUI = feedPostGO.GetComponent<FeedPostUI>();
      return feedPostUI.Show(image)
        .Then<FeedElementModel>((confirmed) => {
          // The prompt is closed as soon as the user confirms, before the upload starts.
          GameObject.Destroy(feedPostGO);
          RestCache cache = ServiceProvider.Get().restCache;
          return ServiceProvider.Get().bootstrap.Get()
            .Then((bootstrapModel) => {
              return bootstrapModel.PostPhoto(image);
            })
            .Then<FeedElementModel>((photoModel) => {
              FeedElementPhotoPostData post = new FeedElementPhotoPostData();
              post.type = "photo";
              post.payload = new FeedElementPayloadPhotoPostData() {
                id = photoModel.id
              };
              // The element is posted under this collection's id with the uploaded photo's id as
              // payload.
              return cache.Post<FeedElementModel, FeedElementInfo, FeedElementPhotoPostData>(id, post, true);
            });
        })
        .Catch((error) => {
          // Cancellation and any upload failure both end here; the error is passed on unchanged.
          GameObject.Destroy(feedPostGO);
          return Promise<FeedElementModel>.Err(error);
        });
    }
	}
}
