/*
 * Drives the settings, help, about, feedback and account screens of both apps with clicks and
 * typed values, then checks the XML file each screen saves or the text and link it shows. The
 * constructor sends Console output into a StringWriter, so that tests can look for the OpenURL
 * text there. Dispose restores the console, puts back the platform and device type that one test
 * changes, and stops the app. SolveParentalControl builds on the Type helper and reads the
 * captured log, so it works only between construction and Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings, help, about, feedback and account screens of Show Jumping and Breeding, as a user opens them.
/// </summary>
[Collection("Engine")]
public class SettingsTests : IDisposable
{
	/// <summary>
	/// Holds everything written to Console during the test; SolveParentalControl and the feedback
	/// test search it for the opened link.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public SettingsTests()
	{
		Console.SetOut(log);
	}

	public void Dispose()
	{
		// The platform and device type changed by the handheld test would otherwise last into
		// later tests of the process.
		Console.SetOut(console);
		Application.platform = RuntimePlatform.WindowsPlayer;
		SystemInfo.deviceType = DeviceType.Desktop;
		Engine.StopApp();
	}

	static void Click(string text, int maxFrames = 50)
	{
		// Retries the click each frame until a matching control is hit or maxFrames pass. The five
		// extra frames let the screen it opens appear.
		Assert.True(Engine.RunUntil(() => GUIRecorder.ClickNext(text), maxFrames));
		Engine.Run(5);
	}

	static void Type(string kind, int after, string text)
	{
		// FindIndex starts searching at after + 1, so passing -1 targets the first control of that
		// kind on the screen. Passing the index of a label or field targets the first such control
		// after it.
		Engine.Type(GUIRecorder.Controls.ToList().FindIndex(after + 1, c => c.Kind == kind), text);
	}

	static void OpenShowJumpingSettings(string screen)
	{
		Engine.StartApp("show-jumping");
		Click("SettingsButton", 400);
		if (screen != null)
			Click(screen);
	}

	static void OpenBreedingMenu(string screen)
	{
		Engine.StartApp("breeding");
		Click("Menu", 400);
		Click(screen, 40);
	}

	static string Setting(Type type)
	{
		return File.ReadAllText(Paths.PathToSetting(type));
	}

	/// <summary>Answers the parental question as a user does (its field takes input half a second after it
	/// shows) and gives the link that opens.</summary>
	string SolveParentalControl()
	{
		Assert.True(Engine.RunUntilShown("Parental Control", 10));
		// Captures the two numbers either side of " + " in the question. For "3.5 + 2" the groups
		// are "3.5" and "2", and the typed answer is "5.5" from the "0.0" format.
		Match sum = Regex.Match(GUIRecorder.Controls.Single(c => c.Text.StartsWith("Please solve")).Text, @"([\d.]+) \+ ([\d.]+)");
		Thread.Sleep(600);
		// One frame after the wait lets the field see that its delay has passed before text is
		// typed into it.
		Engine.Run(1);
		Type("TextField", GUIRecorder.Controls.ToList().FindIndex(c => c.Text.StartsWith("Please solve")),
			(float.Parse(sum.Groups[1].Value) + float.Parse(sum.Groups[2].Value)).ToString("0.0"));
		// Takes the first OpenURL line in the whole log. '.' also matches a trailing '\r', which
		// Trim removes, leaving just the link.
		return Regex.Match(log.ToString(), "OpenURL (.*)").Groups[1].Value.Trim();
	}

	[Fact]
	public void ControlsSettingsAreSavedOnLeaving()
	{
		OpenShowJumpingSettings("Controls Settings");
		Type("Slider", -1, "0.5");
		// Choosing Left is what the saved SwitchActionAndDirectionControls value of true is
		// checked against.
		Click("Left");
		// On a desktop computer the first key row, Forward, takes the next key pressed.
		Click("Click to change");
		GUIRecorder.KeyNext(KeyCode.W);
		Engine.Run(1);
		// Leaving the screen writes the file, so the reads below come after Back.
		Click("Back");

		Assert.Contains("<Opacity>0.5</Opacity>", Setting(typeof(ControlsSettings)));
		Assert.Contains("<SwitchActionAndDirectionControls>true<", Setting(typeof(ControlsSettings)));
		Assert.Contains("<SpeedForward>W</SpeedForward>", Setting(typeof(ControlsSettings)));
	}

	[Fact]
	public void PreferencesAreSavedOnLeaving()
	{
		OpenShowJumpingSettings("Preferences");
		Type("Slider", -1, "0.8");
		// Clicks the control two places after the "Show Waypoints:" label, which the test expects
		// to turn ShowWaypoints to false.
		Assert.True(GUIRecorder.ClickNext(Engine.Find("Label", "Show Waypoints:") + 2));
		Engine.Run(5);
		Click("Back");

		Assert.Contains("<MasterSoundVolume>0.8</MasterSoundVolume>", Setting(Settings.AppSettings.GetType()));
		Assert.Contains("<ShowWaypoints>false</ShowWaypoints>", Setting(Settings.AppSettings.GetType()));
	}

	[Fact]
	public void ClearCacheDeletesTheCachedListImages()
	{
		OpenShowJumpingSettings(null);
		string cached = Path.Combine(Paths.ListItemImagesCachePath, "image.png");
		// One byte is enough: the test only checks that the file is gone.
		File.WriteAllBytes(cached, new byte[] { 1 });
		Click("Clear Cache");

		Assert.True(Engine.Shows("Cached Files Deleted"));
		Assert.False(File.Exists(cached));
	}

	[Fact]
	public void HowToPlayShowsTheHelpText()
	{
		OpenShowJumpingSettings("How To Play");

		Assert.True(Engine.RunUntil(() => GUIRecorder.Controls.Any(c => c.Text.Contains("4 points for each obstacle knocked down")), 10));
	}

	[Fact]
	public void AboutOpensTheWebsiteOnlyAfterTheParentalQuestion()
	{
		OpenShowJumpingSettings("About");
		Click("www.horsegame.example");
		Assert.DoesNotContain("OpenURL", log.ToString());

		Assert.Equal("http://www.horsegame.example", SolveParentalControl());
	}

	[Fact]
	public void CreateAccountStoresTheLocalAccount()
	{
		OpenShowJumpingSettings("Create Account");
		// The first text field after the PIN label takes the name. Each later field is found as
		// the one after the field just filled, so the values go in field order.
		Type("TextField", Engine.Find("Label", "PIN (any 4 digits)"), "Anna");
		Type("TextField", Engine.Find("TextField", "Anna"), "anna@example.com");
		Type("TextField", Engine.Find("TextField", "anna@example.com"), "1234");
		Click("Create!");

		Assert.True(Engine.Shows("Account created."));
		Assert.True(Settings.AppSettings.Win8PlayerAuthenticated);
		Assert.Contains("<Win8PlayerDisplayName>Anna</Win8PlayerDisplayName>", Setting(Settings.AppSettings.GetType()));
	}

	[Fact]
	public void FeedbackComplaintOpensAMailNamingIt()
	{
		OpenShowJumpingSettings("Feedback");
		Click("I want to complain!");
		Click("Camera");

		Assert.StartsWith("mailto:support@horsegame.example?subject=Jumpy%20Horse%20Show%20Jumping%20", SolveParentalControl());
		Assert.Contains("Bugs%20Camera&body=", log.ToString());
	}

	[Fact]
	public void BreedingRateOpensTheStorePage()
	{
		OpenBreedingMenu("Rate");
		Click("Yes, it is great! I will rate it on the Windows Store!");

		Assert.StartsWith("https://www.microsoft.com/store/apps/", SolveParentalControl());
	}

	[Fact]
	public void BreedingSoundSettingsShowTheMusicLicenceAndSaveTheVolume()
	{
		OpenBreedingMenu("Sound");
		// The last line of the music licence text must appear as a control on the Sound screen.
		Assert.Contains(GUIRecorder.Controls, c => c.Text == Resources.Load<TextAsset>("Terrain/Sounds/Music/License").text.Trim().Split('\n').Last());
		Type("Slider", Engine.Find("Label", "Music Volume:"), "0.25");
		Click("Back");

		Assert.Contains("<MusicSoundVolume>0.25</MusicSoundVolume>", Setting(Settings.AppSettings.GetType()));
	}

	[Fact]
	public void BreedingPreferencesOnAHandheldSaveTheDarkScenesFix()
	{
		Engine.StartApp("breeding");
		// Set after the app starts and before the menu opens; Dispose restores both values.
		Application.platform = RuntimePlatform.Android;
		SystemInfo.deviceType = DeviceType.Handheld;
		Click("Menu", 400);
		Click("Preferences", 40);
		// Clicking "Disabled" flips the option, and its label then reads "Enabled".
		Click("Disabled");
		Assert.True(Engine.Shows("Enabled"));
		Click("Back");

		Assert.Contains("<DarkScenesFixRequired>true</DarkScenesFixRequired>", Setting(Settings.AppSettings.GetType()));
	}

	[Fact]
	public void BreedingAboutRecordsTheAcceptedChatTerms()
	{
		OpenBreedingMenu("About");
		Click("Chat EULA");
		Click("I ACCEPT");

		Assert.False(Engine.Shows("I ACCEPT"));
		Assert.Contains("<ChatEulaAccepted>true</ChatEulaAccepted>", Setting(typeof(UISettings)));
	}
}
