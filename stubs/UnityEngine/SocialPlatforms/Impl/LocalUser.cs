// Stand-in for Unity's local user (engine not available here): a plain signed-out user without an id; the sign-in
// plug-in stand-in gives one. Authenticate signs in a user that has an id.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		public string id { get; set; } = string.Empty;

		public string userName { get; set; } = string.Empty;

		public Texture2D image { get; set; }

		public bool authenticated { get; set; }

		public bool underage { get; set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = !string.IsNullOrEmpty(id);
			if (callback != null)
				callback(authenticated);
		}
	}
}
