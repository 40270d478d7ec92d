using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

// The settings dialog, the story and the map's debug console button through the program as it runs: a
// new guest leaves level 1 for the map by the level's exit button, then taps as a player would.
public class SettingsStoryTests : ProgramRun
{
	// A new guest starts level 1 and leaves it by the exit button; the map opens with the level's dialog,
	// which is closed.
	void ToMap()
	{
		// The server is started here and its origin is passed with this test's fresh data folder.
		Session.Start(server.Start(), data);
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
		TapIn<GametypeDialog>("GuestButton");
		// The level counts as ready only once its controller is inited and at least one animal is
		// on the board.
		Assert.True(Host.RunUntil(() => GameObject.Find("GameLevelController") != null && GameLevelController.Instance.inited && CubesController.Instance.animalsOnField > 0, 15f));
		// This is a plain tap, since no dialog is open yet; the next wait is for the exit dialog
		// it opens.
		Assert.True(Session.Tap("EndLevelButton"));
		Assert.True(Host.RunUntil(() => Opened("ExitDialog"), 3f));
		TapIn<ExitDialog>("ExitButton");
		// The level dialog opens on the map after the exit, so more than zero open dialogs marks
		// the map's arrival.
		Assert.True(Host.RunUntil(() => GameController.Instance.sceneName == "map" && DialogsController.Instance.OpenedDialogs > 0, 20f));
		TapIn<LevelDialog>("CloseButton");
		Assert.True(Host.RunUntil(() => DialogsController.Instance.OpenedDialogs == 0, 3f));
	}

	static void OpenSettings()
	{
		Assert.True(Session.Tap("SettingsButton"));
		// Waits for settingsDialogClose to hold the dialog, not only for the dialog to be opened.
		Assert.True(Host.RunUntil(() => Opened("SettingsDialogNew") && GameController.Instance.settingsDialogClose.dialog != null, 3f));
	}

	static bool EffectPlaying()
	{
		// True if any AudioSource on the effects controller is playing; opening the settings is
		// expected to play one.
		return SoundEffectsController.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying);
	}

	[Fact]
	public void SoundAndMusicSwitchesAreKeptAndSilenceTheEffectsAndTheMusic()
	{
		ToMap();
		AudioSource music = GameController.Instance.currentMusic.musicSource;
		Assert.True(music.enabled);
		Assert.Equal(1f, music.volume);   // the kept music volume (SoundInit's first value)
		OpenSettings();
		Assert.True(EffectPlaying());
		Assert.Equal(0.7f, SoundEffectsController.Instance.GetComponent<AudioSource>().volume);   // the kept sound volume

		Assert.True(Session.Tap("SoundButton"));
		Assert.True(Session.Tap("MusicButton"));
		// Lets frames run so that both switch taps take effect before PlayerPrefs and the volume
		// are read.
		Host.Run(1.5f);
		Assert.Equal(0, PlayerPrefs.GetInt("sound"));
		Assert.Equal(0, PlayerPrefs.GetInt("music"));
		Assert.Equal(0f, music.volume);
		Assert.False(EffectPlaying());
		Assert.True(Session.Tap("CloseSettingsButton"));
		Assert.True(Host.RunUntil(() => DialogsController.Instance.OpenedDialogs == 0, 3f));
		Assert.False(EffectPlaying());   // the closing makes no sound now

		// Music back on, at the volume kept in PlayerPrefs.
		PlayerPrefs.SetFloat("musicVol", 0.4f);
		OpenSettings();
		Assert.True(Session.Tap("MusicButton"));
		Host.Run(1f);
		Assert.Equal(1, PlayerPrefs.GetInt("music"));
		Assert.Equal(0.4f, music.volume, 3);
	}

	[Fact]
	public void ALanguageFlagKeepsTheLanguageAndRestartsTheGameFromStartInIt()
	{
		ToMap();
		var loaded = new List<string>();
		Action<string> onLoad = loaded.Add;
		// Records every scene loaded; the handler is removed in finally, so it does not outlive a
		// failed assert.
		Host.SceneLoaded += onLoad;
		try
		{
			OpenSettings();
			Assert.True(Session.Tap("Flag2"));   // German
			Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
		}
		finally
		{
			Host.SceneLoaded -= onLoad;
		}
		// A single load named Start shows that the flag restarts the game directly from the start
		// scene.
		Assert.Equal(new[] { "Start" }, loaded);
		Assert.Equal("de", PlayerPrefs.GetString("language"));

		TapIn<GametypeDialog>("GuestButton");
		// localeLang is read only after the guest signs in again, hence the wait.
		Assert.True(Host.RunUntil(() => GameController.Instance.localeLang != null, 5f));
		Assert.Equal("de", GameController.Instance.localeLang);
		Assert.Equal("German", Localization.instance.currentLanguage);
	}

	[Fact]
	public void ContactUsWritesToTheServersSupportAddressAndTheLinksOpenOrLeaveForThePromo()
	{
		ToMap();
		OpenSettings();
		Assert.True(Session.Tap("ContactUsButton"));
		Assert.True(Session.Tap("PrivacyButton"));
		Assert.True(Session.Tap("RateButton"));

		EtceteraStandIn.Email mail = Assert.Single(EtceteraStandIn.Emails);
		Assert.Equal("support@game.example", mail.ToAddress);   // SUPPORT_EMAIL of the server's config
		Assert.Contains(SystemInfo.deviceModel, mail.Subject);
		// The privacy link opens one URL, while rating shows a review prompt and opens no URL.
		Assert.Equal(new[] { "https://cdn.example/privacy/privacy.html" }, Host.OpenedUrls);
		Assert.Single(EtceteraStandIn.ReviewPrompts);

		Assert.True(Session.Tap("MoreGamesButton"));
		Assert.True(Host.RunUntil(() => GameController.Instance.sceneName == "promo", 10f));
		Assert.Null(GameObject.Find("Map"));
	}

	[Fact]
	public void TheStoryIconShowsThreeSlidesTheArrowsMoveAndTheCloseButtonEndsIt()
	{
		ToMap();
		Assert.True(Session.Tap("StoryIcon"));
		// Joins, in a fixed order, the names of those five objects that exist, for example
		// "StoryPicture1,StoryRightArrow" on the first slide, which has no left arrow.
		Func<string> shown = () => string.Join(",", new[] { "StoryPicture1", "StoryPicture2", "StoryPicture3", "StoryLeftArrow", "StoryRightArrow" }.Where(n => GameObject.Find(n) != null));
		Func<string> text = () => GameObject.Find("StoryText").GetComponent<UILocalize>().key;
		Assert.True(Host.RunUntil(() => GameObject.Find("StoryText") != null, 2f));
		Assert.Equal("StoryPicture1,StoryRightArrow", shown());
		Assert.Equal("Dialogs.Story.Title1", text());

		Assert.True(Session.Tap("StoryRightArrow"));
		// Half a second of frames lets the slide change before the check.
		Host.Run(0.5f);
		Assert.Equal("StoryPicture2,StoryLeftArrow,StoryRightArrow", shown());
		Assert.True(Session.Tap("StoryRightArrow"));
		Host.Run(0.5f);
		Assert.Equal("StoryPicture3,StoryLeftArrow", shown());
		Assert.Equal("Dialogs.Story.Title3", text());
		Assert.True(Session.Tap("StoryLeftArrow"));
		Host.Run(0.5f);
		Assert.Equal("StoryPicture2,StoryLeftArrow,StoryRightArrow", shown());

		Assert.True(Session.Tap("CloseStoryButton"));
		Assert.Null(GameObject.Find("Story"));
		Assert.Contains("StoryIcon", Session.Tappable());
	}

	[Fact]
	public void TheDebugConsoleButtonTogglesTheConsole()
	{
		ToMap();
		// Each tap on the button flips the enabled flag of the Console component on MapScene.
		Console console = GameObject.Find("MapScene").GetComponent<Console>();
		Assert.True(Session.Tap("DebugConsoleButton"));
		Assert.True(console.enabled);
		Assert.True(Session.Tap("DebugConsoleButton"));
		Assert.False(console.enabled);
	}
}
