// Stand-in for the Google Play Games sign-in plug-in (a sign-in service, not available here): Activate
// makes the local player of this machine, under the account name the system gives, the social local
// user; its Authenticate signs it in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames {

	public class PlayGamesPlatform {

		public static bool DebugLogEnabled;

		public static void Activate() {
			LocalUser user = new LocalUser();
			user.id = "local-" + Environment.UserName;
			user.userName = Environment.UserName;
			Social.localUser = user;
			if (DebugLogEnabled) {
				Debug.Log("Activated for " + user.userName);
			}
		}
	}
}
