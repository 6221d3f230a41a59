/*
 * Lets the user connect and disconnect with an on-screen button. On connect it loads the user's
 * avatar into a new object, and on disconnect it destroys that object; if already connected at
 * Start, it loads straight away.
 */
using System;
using UnityEngine;

namespace SOLBENIX.Demos
{
    public class ConnectionController : MonoBehaviour
    {
        private GameObject avatar;

        // Use this for initialization
        void Start()
        {
            if (Solbenix.connected) {
                Connect();
            }
        }

        void OnGUI()
        {
            if (GUI.Button(new Rect(10f, 10f, 100f, 20f), Solbenix.connected ? "Disconnect" : "Connect")) {
                if (Solbenix.connected) {
                    // Destroy the avatar before disconnecting and clear the field so the next
                    // Connect starts fresh.
                    UnityEngine.Object.Destroy(avatar);
                    avatar = null;
                    Solbenix.Disconnect();
                }
                else {
                    Connect();
                }
            }
        }

        void Connect()
        {
            Solbenix
                .Connect(true)
                .Then(userModel =>
                {
                    // The avatar object is stored before loading begins, so a later disconnect can
                    // destroy it.
                    avatar = new GameObject();
                    return avatar.AddComponent<LocalAssetLoader>().Load(userModel, null);
                })
                .MatchErr(err => Debug.LogError(err));
        }
    }
}
