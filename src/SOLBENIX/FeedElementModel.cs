/*
 * A feed element whose "actor" relation resolves to the posting user.
 */
using UnityEngine;

namespace SOLBENIX {
	public class FeedElementModel : RestModel<FeedElementInfo> {
		public Promise<UserModel> GetUser() {
			return GetRelation<UserModel, UserInfo>("actor");
		}
	}
}
