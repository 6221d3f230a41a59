/*
 * Each frame, shows or hides the SOLBENIX connect, play, user-info and disconnect panels from
 * Solbenix.connected and the CheckSOLBENIX flag held by OnGUI on Main Camera. Start finds that
 * camera by name, calls Connect at once if already connected, and sets the flag true either way.
 * Connect fills the user-info UI and adds an avatar loader once the SDK call succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX.Demos
{
    public class ConnectSOLBENIX : MonoBehaviour
    {
		public GameObject ConnectWithSOLBENIX;
		public GameObject PlayWithSOLBENIX;
		public UserInfoUI userInfoUI;
		public Canvas userInfo;
		public GameObject UserInfoPanel;
		public GameObject avatar;
		public GameObject DisconnectSOLBENIXButton;

		private GameObject OnGUIObj;





		private void Start()
		{
			// GameObject.Find returns null when no active object is named Main Camera, and every
			// later GetComponent<OnGUI> call would then throw.
			OnGUIObj = GameObject.Find ("Main Camera");
			if (Solbenix.connected) {
				Connect ();
				OnGUIObj.GetComponent<OnGUI>().CheckSOLBENIX = true;
			} else {
				OnGUIObj.GetComponent<OnGUI>().CheckSOLBENIX = true;
			}

			
		}

		private void Update()
		{
			// CheckSOLBENIX false means a menu covers the title, so all SOLBENIX panels hide whether
			// connected or not.
			if(Solbenix.connected && OnGUIObj.GetComponent<OnGUI>().CheckSOLBENIX==true)
			{
				ConnectWithSOLBENIX.gameObject.SetActive (false);
				PlayWithSOLBENIX.gameObject.SetActive (true);
				UserInfoPanel.gameObject.SetActive (true);
				DisconnectSOLBENIXButton.gameObject.SetActive (true);
			}
			else if(OnGUIObj.GetComponent<OnGUI>().CheckSOLBENIX==false)
			{
				PlayWithSOLBENIX.SetActive (false);
				ConnectWithSOLBENIX.SetActive (false);
				UserInfoPanel.gameObject.SetActive(false);
				DisconnectSOLBENIXButton.gameObject.SetActive(false);

			}
			else
			{
				// Disconnected title state: only the connect button shows, and
				// DisconnectSOLBENIXButton keeps its current state.
				ConnectWithSOLBENIX.gameObject.SetActive (true);
				PlayWithSOLBENIX.gameObject.SetActive (false);
				UserInfoPanel.gameObject.SetActive(false);
				
			}
			
		}

        /// <summary>
        /// Asynchronous: CheckSOLBENIX is set before the callback runs; on success the avatar gets a
        /// new LocalAssetLoader, and failures are only logged.
        /// </summary>
        public void Connect()
        {
            //Ссылка: https://developers.solbenix.com/#/documentation/solbenix-core/platform-sdk/unity/connectMethod
            Solbenix.Connect(true).Then(userModel =>
            {
				userInfoUI.UpdateInfo(userModel);
				userInfo.enabled = true;
				return avatar.AddComponent<LocalAssetLoader>().Load(userModel);
            }).MatchErr(err =>
            {
                Debug.LogError(err);
            });
			OnGUIObj.GetComponent<OnGUI>().CheckSOLBENIX = true;
        }
		public void DisconnectSOLBENIX() 
		{
			if (Solbenix.connected) {
				Solbenix.Disconnect ();
				// Only this button is hidden here; Update sets the other panels each frame from
				// Solbenix.connected.
				DisconnectSOLBENIXButton.gameObject.SetActive(false);
			}
		}
    }
}
