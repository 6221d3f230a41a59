/*
 * Bridges one-shot callbacks between Unity and an external caller. Make stores an Action under a
 * new id and returns JSON that names the id, this GameObject and the handler method. The external
 * side sends back JSON with that id and a data string to ExternalCallbackHandler. That handler
 * runs the matching Action once and then forgets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SOLBENIX.JSON;

namespace SOLBENIX {
  public class ExternalCallback : MonoBehaviour {
    Dictionary<int, Action<string>> callbacks = new Dictionary<int, Action<string>>();
    /// <summary>
    /// Ids start at 0 and increase by one per Make call, so each pending callback has its own key.
    /// </summary>
    int currentCallbackId = 0;

    private class CallbackInfo {
      public int id;
      public string gameObject;
      /// <summary>
      /// The method name the external side is told to call back; it must match
      /// ExternalCallbackHandler below.
      /// </summary>
      public string functionName = "ExternalCallbackHandler";
      
      public CallbackInfo(int id, string gameObjectName) {
        this.id = id;
        this.gameObject = gameObjectName;
      }
    }

    public string Make(Action<string> callback) {
      var callbackInfo = new CallbackInfo(currentCallbackId, gameObject.name);
      callbacks[currentCallbackId++] = callback;
      return ObjectParser.Save(callbackInfo);
    }

    private void Callback(string jsonData) {
      ObjectParser.Load<CallbackData>(jsonData).Match(
        (callbackData) => {
          Action<string> callback;
          // An unknown or already-used id is ignored, and the callback is removed after running,
          // so each one fires at most once.
          if (callbacks.TryGetValue(callbackData.id, out callback)) {
            callback(callbackData.data);
            callbacks.Remove(callbackData.id);
          }
        },
        (error) => {
          // A parse failure is only logged, and the pending callback stays registered.
          Debug.LogError("Parse Json from external callback with data" + jsonData + " failed to parse: " + error.ToString());
        });
    }

    // BEGIN: JS -> Unity Interface

    public void ExternalCallbackHandler(string data) {
      Callback(data);
    }
  }
}
