/*
 * Drives the main menu screens through Game. Each test boots a fresh save folder, presses GameUI
 * methods by name, then reads back GameManager state, PlayerPrefs, label texts, active flags and
 * tween states. Tests about loading boot twice, the second time with data: Game.Data, and check
 * that values written after the first boot are read back at start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootReadsSavesAndShowsTheMainMenu()
	{
		Game.Boot();
		PlayerPrefs.SetInt("P_BestScore", 42);
		PlayerPrefs.SetInt("P_Bombs", 7);
		PlayerPrefs.SetInt("P_Gold", 300);
		Game.GM.AddItem(2, 4);
		// Booting again on the same folder turns the prefs and the item added above into loaded
		// values; without data: Game.Data the boot would use a new temp folder.
		Game.Boot(data: Game.Data);
		Assert.Equal((42, 7, 300), (Game.GM.BestScore, Game.GM.Bombs, Game.GM.Gold));
		Assert.Equal(4, Game.GM.ItemPCS(2));
		Assert.Equal(GameMode.MainMenu, Game.GM.GameMode);
		Assert.False(Game.Shown("GameUI/1"));
		Assert.Equal("Mute", Game.Get<UI2DSprite>("MuteButton").sprite2D.name);
		Assert.Equal("English", Localization.language);
		Assert.Same(ResourceBank.Instance.EnglishFont, Game.Get<UILabel>("Score").trueTypeFont);
	}

	[Fact]
	public void KoreanSystemGivesKoreanTextAndFont()
	{
		// Only LANG changes here. The Korean language and font follow from it at boot, and
		// SetStage2 then shows the Korean stage name.
		Game.Boot(lang: "ko_KR.UTF-8");
		Assert.Equal("Korean", Localization.language);
		Assert.Same(ResourceBank.Instance.KoreanFont, Game.Get<UILabel>("Score").trueTypeFont);
		Game.Press("GameUI", "SetStage2");
		Assert.Equal("드라큘라 성", Game.Text("MapWindow/3/1"));
	}

	[Fact]
	public void StageMapWalk()
	{
		Game.Boot();
		Game.Press("GameUI", "ShowStage");
		Assert.Equal("forward", Game.Get<TweenPosition>("Stage").State);
		Game.Press("GameUI", "SetStage0");
		Assert.Equal("Pumpkin Village", Game.Text("MapWindow/3/1"));
		// From a fresh save, GoToMap shows a 1 : 00 time in row 3 and Lv. 0. After MaptoStage and
		// StagetoMap the asserts read the time from row 2 and Lv. 1.
		Game.Press("GameUI", "GoToMap");
		Assert.Equal("1 : 00", Game.Text("MapWindow/3/2"));
		Assert.Equal("Lv. 0", Game.Text("StageLevelLabel"));
		Assert.Equal(("forward", "forward"), (Game.Get<TweenPosition>("MainMenu").State, Game.Get<TweenPosition>("MapWindow").State));
		// Each transition sets two tweens at once, one to forward and one to reverse, as the
		// paired asserts show.
		Game.Press("GameUI", "MaptoStage");
		Assert.Equal(("reverse", "forward"), (Game.Get<TweenPosition>("MapWindow").State, Game.Get<TweenPosition>("Stage").State));
		Game.Press("GameUI", "StagetoMap");
		Assert.Equal(("forward", "reverse"), (Game.Get<TweenPosition>("MapWindow").State, Game.Get<TweenPosition>("Stage").State));
		Assert.Equal("1 : 00", Game.Text("MapWindow/2/2"));
		Assert.Equal("Lv. 1", Game.Text("StageLevelLabel"));
		Game.Press("GameUI", "MapToMainMenu");
		Assert.Equal(("reverse", "reverse"), (Game.Get<TweenPosition>("MainMenu").State, Game.Get<TweenPosition>("MapWindow").State));
		Game.Press("GameUI", "ShowStage");
		Game.Press("GameUI", "StagetoMainMenu");
		Assert.Equal(("reverse", "reverse"), (Game.Get<TweenPosition>("MainMenu").State, Game.Get<TweenPosition>("Stage").State));
	}

	[Fact]
	public void StagesOpenAndPlaceByPlayCount()
	{
		Game.Boot();
		// PlayCount is written straight to PlayerPrefs. ShowStage and SetStage read it at press
		// time, so no reboot is needed.
		PlayerPrefs.SetInt("PlayCount", 9);
		Game.Press("GameUI", "ShowStage");
		Assert.False(Game.Get<BoxCollider>("Stage/2/0").enabled);
		// At PlayCount 9 stage 2 is locked: its first child's collider is off and its panel is
		// dimmed to 0.3. At 13 both are restored.
		Assert.Equal(0.3f, Game.Get<UIPanel>("Stage/2").alpha);
		Game.Press("GameUI", "SetStage0");
		Assert.Equal(9, Game.GM.CurrentStage);
		Game.Press("GameUI", "GoToMap");
		Assert.Equal("2 : 00", Game.Text("MapWindow/3/2"));
		PlayerPrefs.SetInt("PlayCount", 13);
		Game.Press("GameUI", "ShowStage");
		Assert.True(Game.Get<BoxCollider>("Stage/2/0").enabled);
		Assert.Equal(1f, Game.Get<UIPanel>("Stage/2").alpha);
		Game.Press("GameUI", "SetStage0");
		// With PlayCount 13 the asserts give stage 0 a CurrentStage of 0, stage 1 a CurrentStage
		// of 3 and stage 2 a CurrentStage of 0. PlayCount 9 gave stage 0 a CurrentStage of 9 and a
		// 2 : 00 map time.
		Assert.Equal((0, 0), (Game.GM.Stage, Game.GM.CurrentStage));
		Game.Press("GameUI", "SetStage1");
		Assert.Equal("Candy Factory", Game.Text("MapWindow/3/1"));
		Assert.Equal((1, 3), (Game.GM.Stage, Game.GM.CurrentStage));
		Assert.True(Game.Shown("MapPlayer"));
		Game.Press("GameUI", "SetStage2");
		Assert.Equal("Castle Dracula", Game.Text("MapWindow/3/1"));
		Assert.Equal((2, 0), (Game.GM.Stage, Game.GM.CurrentStage));
		PlayerPrefs.SetInt("PlayCount", 20);
		Game.Press("GameUI", "SetStage1");
		// At PlayCount 20, SetStage1 hides MapPlayer and shows marker 10 under MapWindow/0/1.
		Assert.False(Game.Shown("MapPlayer"));
		Assert.True(Game.Shown("MapWindow/0/1/10"));
	}

	[Fact]
	public void PauseResumeAndQuitToMenu()
	{
		Game.Boot();
		Game.Press("GameUI", "StartGame");
		// Escape pressed during the opening countdown is ignored: one second later the mode is
		// still Playing. After 3.5 seconds in all, the same key pauses.
		Engine.Press(KeyCode.Escape);
		Game.Wait(1);
		Assert.Equal(GameMode.Playing, Game.GM.GameMode);
		Game.Wait(2.5f);
		Engine.Press(KeyCode.Escape);
		Game.Wait(1 / 60f);
		Assert.Equal(GameMode.Paused, Game.GM.GameMode);
		Assert.True(Game.Shown("PauseUI"));
		Game.Press("GameUI", "Resume");
		Assert.Equal(GameMode.Playing, Game.GM.GameMode);
		Assert.False(Game.Shown("PauseUI"));
		Game.Wait(5);
		// Five seconds of play spawn enemies, so the empty list later proves that GoToMainMenu
		// clears them.
		Assert.NotEmpty(Game.GM.EnemyManager.EnemyList);
		Game.Press("GameUI", "ShowPause");
		Assert.Equal(GameMode.Paused, Game.GM.GameMode);
		Game.Press("GameUI", "GoToMainMenu");
		Assert.Equal(GameMode.MainMenu, Game.GM.GameMode);
		Assert.Empty(Game.GM.EnemyManager.EnemyList);
		Assert.False(Game.Shown("PauseUI"));
		Assert.False(Game.Shown("GameUI/1"));
		Assert.Equal("reverse", Game.Get<TweenPosition>("MainMenu").State);
	}

	[Fact]
	public void RankingListsRivalsAndPlayer()
	{
		Game.Boot();
		PlayerPrefs.SetInt("P_BestScore", 50);
		PlayerPrefs.SetInt("PlayCount", 4);
		Game.Boot(data: Game.Data);
		Game.Press("GameUI", "ShowRanking");
		Assert.True(Game.Shown("Ranking"));
		int[] shown = Enumerable.Range(0, 4).Select(i => int.Parse(Game.Text("RankingList/" + i + "/1"))).ToArray();
		Assert.Equal(shown.OrderByDescending(s => s), shown);
		// Rivals tied at 50 count as above the player, so the player's place is one more than the
		// number of rivals scoring 50 or more. The player appears in row 4 of five entries.
		int place = 1 + Game.GM.RankingList.Count(r => !r.Player && r.Score >= 50);
		Assert.Equal(5, Game.GM.RankingList.Count);
		Assert.Equal(new[] { place.ToString(), "Me", "50" }, new[] { 0, 1, 2 }.Select(i => Game.Text("RankingList/4/" + i)));
		Game.Press("GameUI", "ShowMyScore");
		// ShowMyScore shows the current score 0, the best score 50 and Lv. 4, matching PlayCount
		// 4.
		Assert.Equal(new[] { "Me", "0", "50", "Lv. 4" }, new[] { 1, 2, 3, 4 }.Select(i => Game.Text("Ranking/2/" + i)));
		Game.Press("GameUI", "HideRanking");
		Assert.False(Game.Shown("Ranking"));
		Assert.Equal(GameMode.MainMenu, Game.GM.GameMode);
		Assert.Equal("reverse", Game.Get<TweenPosition>("MainMenu").State);
	}

	[Fact]
	public void MuteSwitchesSoundAndSprite()
	{
		Game.Boot();
		Game.Press("GameUI", "Mute");
		Assert.True(AudioListener.pause);
		Assert.Equal("UnMute", Game.Get<UI2DSprite>("MuteButton").sprite2D.name);
		Game.Press("GameUI", "Mute");
		Assert.False(AudioListener.pause);
		Assert.Equal("Mute", Game.Get<UI2DSprite>("MuteButton").sprite2D.name);
	}

	[Fact]
	public void MelodicKeyPlaysAtItsPitch()
	{
		Game.Boot();
		AudioSource sound = Game.Get<AudioSource>("MelodicKey");
		Game.Press("MelodicKey", "Play");
		// The default key plays at pitch 0.5. Setting MelodicKeyCode to C2 makes the next Play run
		// at 1.04.
		Assert.Equal(0.5f, sound.pitch, 3);
		Game.Get<MelodicKey>("MelodicKey").MelodicKeyCode = MelodicKeyTable.C2;
		Game.Press("MelodicKey", "Play");
		Assert.Equal(1.04f, sound.pitch, 3);
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void SignInFailureIsShownAndRankingSaysMe()
	{
		Game.Boot();
		// Sign-in fails at each boot here, and the failure reaches Game.Log through Engine.Output.
		Assert.Contains(Game.Log, l => l.StartsWith("AndroidMessage: Connection failed with code: "));
		Game.Boot(lang: "ko_KR.UTF-8");
		Assert.Contains(Game.Log, l => l.StartsWith("AndroidMessage: Connection failed with code: "));
		Game.Press("GameUI", "ShowRanking");
		// In Korean the player's ranking row is labelled 나 rather than Me.
		Assert.Equal("나", Game.Text("RankingList/4/1"));
	}

	[Fact]
	public void SwitchControlSwapsLayouts()
	{
		Game.Boot();
		// The two paths are passed as arguments, and each press swaps which of the two layouts is
		// active.
		Game.Press("GameUI", "SwitchControl", "GameUI/1/0", "GameUI/1/1");
		Assert.Equal((false, true), (Game.Shown("GameUI/1/0"), Game.Shown("GameUI/1/1")));
		Game.Press("GameUI", "SwitchControl", "GameUI/1/0", "GameUI/1/1");
		Assert.Equal((true, false), (Game.Shown("GameUI/1/0"), Game.Shown("GameUI/1/1")));
	}
}
