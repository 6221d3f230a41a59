/*
 * Body for posting a photo; the image data serializes under the JSON key image_base64.
 */
using SOLBENIX.JSON;

namespace SOLBENIX {
    class PhotoPostData {
        [JsonName("image_base64")]
        public string imageData;
    }
}
