// Stand-in for Unity's ILocalUser (engine not available here).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		bool underage { get; }

		void Authenticate(Action<bool> callback);
	}
}
