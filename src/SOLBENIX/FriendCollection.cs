/*
 * A user collection whose collapsed property is always true.
 */
using UnityEngine;

namespace SOLBENIX {
  public class FriendCollection : RestCollection<UserModel, UserInfo> {
    protected override bool collapsed {
      get { return true; }
    }
  }
}
