// Stand-in for Unity's IUserProfile (engine not available here).
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }

		string userName { get; }

		Texture2D image { get; }
	}
}
