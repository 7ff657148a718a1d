/*
 * Holds process-wide static flags that select which of three app variants is running, and derives
 * the variant checks, the display name and per-platform store links from them. The breeding flag
 * outranks jumpyhorse when picking the name, so both set yields the breeding name.
 */
using UnityEngine;

public class App {

	
	
	public App ()
	{
	}
	

	
	/// <summary>
	/// Set by the start for the 3D app; while false the app reports itself as Show Jumping unless
	/// breeding is set.
	/// </summary>
	public static bool jumpyhorse;
	public static bool breeding;
	
	/// <summary>
	/// Reads only jumpyhorse, so it is also true in breeding mode while jumpyhorse is false.
	/// </summary>
	public static bool IsShowJumping {
		get { return !jumpyhorse; }
	}
	
	public static bool IsJumpyHorse {
		get { return jumpyhorse; }
	}
	
	public static bool IsBreeding {
		get { return breeding; }
	}
	
	public static string Name {
		// Tests breeding first, then jumpyhorse, so three flag combinations map to three names.
		get { if (breeding) return "Jumpy Horse Breeding"; else if (!jumpyhorse) return "Jumpy Horse Show Jumping"; else return "Jumpy Horse 3D";}
	}

	public static string VersionString {
		get { 
			if (breeding) 
				return "1.9";
			else
				return "1.9";
		}
	}
	
	/// <summary>
	/// Checks Android, then Windows, then macOS, and any other platform gets the final link; the
	/// order of checks decides which link wins.
	/// </summary>
	public static string BreedingDownloadUrl {
		get {
			if (PlatformUtils.AndroidPlatform)
				return "https://play.google.com/store/apps/details?id=com.veltator.JumpyHorseBreeding";
			else if (PlatformUtils.WindowsPlatform)
				return "https://www.microsoft.com/store/apps/9nblggh6d499";
			else if (PlatformUtils.MacOSXPlatform)
				return "https://itunes.apple.com/app/jumpy-horse-breeding/id1050482933";
			else
			    return "https://itunes.apple.com/app/jumpy-horse-breeding/id1028582880";
		}
	}
	
	public static string ShowJumpingDownloadUrl {
		get {
			if (PlatformUtils.AndroidPlatform)
				return "https://play.google.com/store/apps/details?id=com.veltator.JumpyHorseShowJumping";
			else if (PlatformUtils.WindowsPlatform)
				return "http://apps.microsoft.com/windows/app/70f250ce-b5b3-4523-86c3-e6122f6c5de2";
			else if (PlatformUtils.MacOSXPlatform)
				return "https://itunes.apple.com/us/app/jumpy-horse-show-jumping/id814958342?ls=1&mt=12";
			else
				return "https://itunes.apple.com/app/jumpy-horse-show-jumping/id794884903?ls=1&mt=8";
		}
	}
}
