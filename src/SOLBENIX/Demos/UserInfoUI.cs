using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX.Demos {
  /// <summary>
  /// Shows the connected user on the title screen.
  /// </summary>
  public class UserInfoUI : MonoBehaviour {
    public Text username;

    public void UpdateInfo(UserModel userModel) {
      username.text = userModel.info.username;
    }
  }
}
