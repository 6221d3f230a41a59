using System;

namespace SOLBENIX {
  /// <summary>
  /// A feed post of a photo: {"type": "photo", "payload": {"id": photo URL}}.
  /// </summary>
  class FeedElementPhotoPostData {
    public string type;
    public FeedElementPayloadPhotoPostData payload;
  }

  class FeedElementPayloadPhotoPostData {
    public Uri id;
  }
}
