// Stand-in for Unity's local user (engine not available here): a plain signed-out user; the sign-in plug-in stand-in
// sets it signed in. Authenticate answers with the current state.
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
			if (callback != null)
				callback(authenticated);
		}
	}
}
