/*
 * A friend-list row: Setup displays the username and keeps the model and loader that OnClick
 * passes it back to, so Setup must run before any click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLBENIX.Demos
{
    class FriendListItem : MonoBehaviour
    {
        public Text text;
        UserModel userModel;
        FriendListLoader loader;

        public void Setup(UserModel model, FriendListLoader loader)
        {
            text.text = model.info.username;
            this.userModel = model;
            this.loader = loader;
        }

        public void OnClick()
        {
            loader.LoadFriend(userModel);
        }
        
    }
}
