// Stand-in for Unity's Social (engine not available here): holds the local user, which the sign-in plug-in
// stand-in may replace or sign in.
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; set; } = new LocalUser();
	}
}
