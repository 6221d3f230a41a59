/*
 * A one-time confirmation panel for posting an image. Show sets the image, sizes the layout to the
 * image's aspect ratio, activates the panel and returns a promise. OnOk accepts that promise, and
 * OnCancel rejects it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX {
  public class FeedPostUI : MonoBehaviour {
    Promise<Unit> showPromise;
    public Image imageElement;

    void Start() {
    }

    internal Promise<Unit> Show(Texture2D image) {
      // showPromise is never cleared here, so each instance can be shown only once; later calls
      // fail with FPUI-01.
      if (showPromise != null) {
        return Promise<Unit>.Err(new Error("Cannot open feed posting UI because it's already open", "FPUI-01"));
      }
      imageElement.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero, 100);
      LayoutElement layout = imageElement.GetComponent<LayoutElement>();
      // The height keeps the aspect ratio at the element's width, e.g. a 1024x768 image in a
      // 512-wide element gives a minHeight of 384.
      layout.minHeight = image.height * (imageElement.rectTransform.rect.width / image.width);

      gameObject.SetActive(true);
      showPromise = new Promise<Unit>();
      return showPromise;
    }

    /// <summary>
    /// Both handlers assume Show has already run and set showPromise.
    /// </summary>
    public void OnOk() {
      showPromise.Accept(null);
    }

    public void OnCancel() {
      showPromise.Reject(new Error("User declined to post to their feed", "FPUI-02"));
    }
  }
}
