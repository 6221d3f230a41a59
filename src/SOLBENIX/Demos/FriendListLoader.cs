using UnityEngine;

namespace SOLBENIX.Demos
{
    /// <summary>
    /// Lists the signed-in user's friends as copies of itemPrefab under list. A row's click loads
    /// that friend's avatar in place of the one shown before.
    /// </summary>
    class FriendListLoader : MonoBehaviour
    {
        public FriendListItem itemPrefab;
        public Transform list;
        GameObject avatar;

        void Start()
        {
            Solbenix.Connect(true)
                .Then(userModel => ServiceProvider.Get().restCache.Get<FriendCollection, CollectionInfo<UserModel>>(userModel.relations["friends"]))
                .Match(friends =>
                {
                    foreach (UserModel friend in friends.info.items)
                    {
                        FriendListItem item = Instantiate(itemPrefab);
                        item.transform.SetParent(list, false);
                        item.Setup(friend, this);
                    }
                }, err =>
                {
                    Debug.LogError(err);
                });
        }

        /// <summary>
        /// A LocalAssetLoader loads only once, so each friend's avatar is built on a new object.
        /// </summary>
        public void LoadFriend(UserModel userModel)
        {
            if (avatar) {
                Destroy(avatar);
            }
            avatar = new GameObject(userModel.info.username);
            avatar.transform.SetParent(transform, false);
            avatar.AddComponent<LocalAssetLoader>().Load(userModel).MatchErr(err =>
            {
                Debug.LogError(err);
            });
        }
    }
}
