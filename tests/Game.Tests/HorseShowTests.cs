using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Breeding app's online screens, each player on a device of their own, against the game server stand-in.
/// </summary>
[Collection("Engine")]
public class HorseShowTests : IDisposable
{
	readonly Online online = new Online();

	public HorseShowTests()
	{
		// SelectedAnimalName is static game state, reset so that a test never starts with a horse
		// an earlier test picked.
		NavigationController.GameParams.SelectedAnimalName = null;
	}

	public void Dispose()
	{
		Engine.StopApp();
		online.Dispose();
	}

	[Fact]
	public void APlayerInvitedToAPrivateHorseShowFindsTheInvitationInMessages()
	{
		StartOnDevice("breeding", RuntimePlatform.WindowsPlayer);
		OpenMainMenu();
		// Bert's account has to exist on the server before Anna can find him in the player list.
		CreateAccount("Bert");
		Assert.True(GUIRecorder.ClickNext("Message"));
		Assert.True(Online.Shown("Bert"));

		StartOnDevice("breeding", RuntimePlatform.WindowsPlayer);
		OpenMainMenu();
		CreateAccount("Anna");
		Assert.True(ClickOn("NEW\nHorse Show"));
		Assert.True(Engine.RunUntilShown("Private\n(I will invite players later)", 20));
		GUIRecorder.ClickNext("Private\n(I will invite players later)");
		Assert.True(Engine.RunUntil(() => GUIRecorder.Controls.Any(c => c.Kind == "TextField"), 20));
		GUIRecorder.TypeNext(GUIRecorder.Controls.ToList().FindIndex(c => c.Kind == "TextField"), "Spring Show");
		PlayerLoop.RunFrame();
		// Each wizard step is awaited, clicked and followed by one frame. Next is awaited by its
		// skin image name but clicked by its text.
		foreach (string step in new[] { "Next", "Next", "Next", "Next", "Skip", "Skip", "Skip", "Comments are not allowed", "Create!", "Invite Players" })
		{
			// When the frames alone do not bring up the step, Online.Shown is tried.
			Assert.True(Engine.RunUntilShown(step == "Next" ? "GUI/BreedingGUISkin/Next" : step, 20) || Online.Shown(step), step);
			Assert.True(GUIRecorder.ClickNext(step));
			PlayerLoop.RunFrame();
		}
		Assert.True(Online.Shown("Bert"));
		Assert.True(ClickOn("Bert"));
		Assert.True(Engine.RunUntilShown("Invite", 20));
		GUIRecorder.ClickNext("Invite");
		Assert.True(Online.Shown("Invited"));

		// A third fresh device signs up as Bert, so the invitation can only reach it through the
		// server.
		StartOnDevice("breeding", RuntimePlatform.WindowsPlayer);
		OpenMainMenu();
		CreateAccount("Bert");
		Assert.True(GUIRecorder.ClickNext("Message"));
		Assert.True(Online.Shown("Anna invites you to the contest Spring Show."));
	}

	[Fact]
	public void BuyingCoinsIsRefusedByTheStoreAndTheWalletStaysEmpty()
	{
		StartOnDevice("breeding", RuntimePlatform.WindowsPlayer);
		OpenMainMenu();
		CreateAccount("Anna");
		Assert.True(GUIRecorder.ClickNext("ResultsIcon"));
		Assert.True(Online.Shown("Get More Coins..."));
		// Engine.Shows("0") checks the empty wallet before the refused purchase and again after
		// it.
		Assert.True(Engine.Shows("0"));
		Assert.True(ClickOn("Get More Coins..."));
		Assert.True(Online.Shown("10,000 Coins"));
		GUIRecorder.ClickNext("10,000 Coins");

		Assert.True(Engine.RunUntilShown("Error Billing is not available: the purchase was not paid.", 20));
		GUIRecorder.ClickNext("Back");
		Assert.True(Online.Shown("Get More Coins..."));
		Assert.True(Engine.Shows("0"));
	}

	[Fact]
	public void ASportHorseMadeOnTheFarmIsAddedToTheShowJumpingPaddock()
	{
		StartOnDevice("breeding", RuntimePlatform.Android);
		Assert.True(Engine.RunUntilShown("Barn", 400));
		GUIRecorder.ClickNext("Barn");
		Assert.True(Engine.RunUntilShown("GUI/ArrowRight", 200));
		// The horse of the stall in view stands just below the middle of the screen.
		Input.SimulateTouch(new Vector2(Screen.width / 2, Screen.height * 0.46f));
		Assert.True(Engine.RunUntilShown("Customize", 20));
		// The touched horse's name is read from game state. It then finds the horse's pedigree
		// button and, later, its row in Show Jumping.
		string horse = NavigationController.GameParams.SelectedAnimalName;
		GUIRecorder.ClickNext(horse + "\npedigree");
		Assert.True(Engine.RunUntilShown("Make Sport Horse", 20));
		GUIRecorder.ClickNext("Make Sport Horse");
		Assert.True(Online.Shown("Success"));
		// The pedigree is read back from storage, and its guid is the id looked for after the
		// transfer.
		Pedigree sportHorse = SpritePackages.LoadAnimalPedigree(horse);
		Assert.True(sportHorse.sportHorse);

		StartOnDevice("show-jumping", RuntimePlatform.Android);
		foreach (string step in new[] { "BreedsButton", "Sport Horses", "Get Sport Horses", horse, "Add " + horse + " to paddock" })
		{
			Assert.True(Online.Wait(() => Engine.Shows(step) || Engine.Shows("GUI/" + step)), step);
			// The horse's own step is a label, so ClickOn presses the button under it; the other
			// steps are clicked by text or image name.
			Assert.True(step == horse ? ClickOn(horse) : GUIRecorder.ClickNext(step), step);
			PlayerLoop.RunFrame();
		}
		// A name that the first run's own horses already use gets a suffix, so the horse is found by its id.
		Assert.True(Online.Wait(() => SpritePackages.AnimalNames.Any(n => SpritePackages.LoadAnimalPedigree(n)?.guid == sportHorse.guid)));
	}

	/// <summary>Starts the app on a new device, signed out, pointed at the server.</summary>
	void StartOnDevice(string app, RuntimePlatform platform)
	{
		Engine.StartApp(app);
		online.Connect();
		// Connect follows StartApp. The platform and a fresh, signed-out social user are set
		// before RunFrame, so that frame already sees them.
		Application.platform = platform;
		Social.localUser = new UnityEngine.SocialPlatforms.Impl.LocalUser();
		PlayerLoop.RunFrame();
	}

	static void OpenMainMenu()
	{
		Assert.True(Engine.RunUntilShown("Menu", 400));
		GUIRecorder.ClickNext("Menu");
		Assert.True(Engine.RunUntilShown("GUI/BreedingGUISkin/Preferences", 20));
	}

	/// <summary>Makes the account on the Account screen (Preferences on Windows) and goes back to the main menu.</summary>
	static void CreateAccount(string name)
	{
		GUIRecorder.ClickNext("Preferences");
		Assert.True(Engine.RunUntilShown("Create!", 20));
		// These are the indexes of every text field in recorded order. The form needs at least
		// three, filled as name, e-mail and password.
		var fields = Enumerable.Range(0, GUIRecorder.Controls.Count).Where(i => GUIRecorder.Controls[i].Kind == "TextField").ToArray();
		GUIRecorder.TypeNext(fields[0], name);
		// The e-mail is the lowercased name at a fixed domain, so Bert gets the same address on
		// every device.
		GUIRecorder.TypeNext(fields[1], name.ToLowerInvariant() + "@example.com");
		GUIRecorder.TypeNext(fields[2], "1234");
		PlayerLoop.RunFrame();
		GUIRecorder.ClickNext("Create!");
		Assert.True(Engine.RunUntilShown("Account created.", 20));
		GUIRecorder.ClickNext("Back");
		Assert.True(Engine.RunUntilShown("GUI/BreedingGUISkin/Preferences", 20));
	}

	/// <summary>Clicks the smallest button under a label, as a finger on the label would.</summary>
	static bool ClickOn(string label)
	{
		var controls = GUIRecorder.Controls;
		// The last matching label is used when the text appears more than once. With no match,
		// text is null and no button qualifies.
		GUIRecorder.Control text = controls.LastOrDefault(c => c.Kind == "Label" && c.Text == label);
		// Among the buttons whose rect holds the label's centre, the smallest area wins. For a
		// 200x40 row and a 60x40 button, 8000 against 2400, the 60x40 button is chosen.
		int button = Enumerable.Range(0, controls.Count).Where(i => text != null && controls[i].Kind == "Button" && controls[i].Rect.Contains(text.Rect.center))
			.OrderBy(i => controls[i].Rect.width * controls[i].Rect.height).DefaultIfEmpty(-1).First();
		// -1 means no button lies under the label, and nothing is clicked.
		return button >= 0 && GUIRecorder.ClickNext(button);
	}
}
