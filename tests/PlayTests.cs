/*
 * Plays whole rounds by stepping the engine at 1/60 s per frame and pressing the in-game buttons,
 * aiming at enemies and pickups through small helpers. Foes lists the live, initialized enemies
 * below y 10 with the lowest first. Until waits on a condition; Shoot steers the player's lane
 * index toward a target lane and fires once aligned; Fight keeps shooting the lowest foe. Setting
 * P.AdminMode stops LifeLoss from costing life (DamageRules checks this), so tests use it for long
 * waits and clear it where life must be lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static GameManager GM { get { return Game.GM; } }
	static EnemyManager EM { get { return GM.EnemyManager; } }
	static Player P { get { return GM.Player; } }

	static List<Enemy> Foes
	{
		// Destroyed entries are dropped by Unity's == null before GetComponent runs. Only enemies
		// below y 10 are kept, and ordering by y puts the lowest at index 0, the one Fight
		// targets.
		get { return EM.EnemyList.Where(o => o != null).Select(o => o.GetComponent<Enemy>()).Where(e => e.Initialized && !e.Dead && e.transform.position.y < 10).OrderBy(e => e.transform.position.y).ToList(); }
	}

	/// <summary>
	/// Waits out the three-second countdown, so the first press a test makes lands in play.
	/// </summary>
	static void Start(bool admin = false)
	{
		Game.Boot();
		Game.Press("GameUI", "StartGame");
		Game.Wait(3);
		P.AdminMode = admin;
	}

	static bool Until(Func<bool> done, float seconds)
	{
		// The condition is checked before every frame, so a condition that already holds costs no
		// frames; 2.5 s allows 150 frames. The final call reports whether it held when time ran
		// out.
		for(int f = (int)(seconds * 60); f > 0 && !done(); f--)
			Engine.Step(1 / 60f);
		return done();
	}

	static int Lane(Component c)
	{
		Vector3 p = c.transform.position;
		// Maps a position to lane 0..3: x is scaled by 40 / (30 - y), shifted by 6, divided by 4
		// and rounded. At y 0, x of -4.5, -1.5, 1.5 and 4.5 gives lanes 0, 1, 2 and 3. Higher up,
		// a lane sits nearer x 0: at y 15, x -2.25 gives 0.
		return (int)Math.Round((p.x * 40 / (30 - p.y) + 6) / 4);
	}

	static bool Shoot(Func<int> lane, Func<bool> done, float seconds)
	{
		for(int f = (int)(seconds * 60); f > 0 && !done(); f--)
		{
			// One button per frame: move one lane toward the target, or fire when aligned. The
			// lane is read again each frame, so a moving target is followed.
			int d = lane() - P.index;
			Game.Press("GameUI", d < 0 ? "pMoveLeft" : d > 0 ? "pMoveRight" : "pFire");
		}
		return done();
	}

	static bool Fight(Func<bool> done, float seconds)
	{
		// With no foes the target is the current lane, so the player fires in place.
		return Shoot(() => Foes.Count > 0 ? Foes[0].LaneNumber : P.index, done, seconds);
	}

	static Items Pickup(int i, int lane)
	{
		Items item = UnityEngine.Object.Instantiate(ResourceBank.Instance.Items[i]).GetComponent<Items>();
		// The item starts at EnemyManager's child for that lane, and that child's first child
		// becomes its EndLane.
		item.transform.position = (item.StartLane = EM.transform.GetChild(lane)).position;
		item.EndLane = item.StartLane.GetChild(0);
		return item;
	}

	static Items Rolling(ItemType type)
	{
		// Returns the first Items of that type in the scene, or null when there is none.
		return UnityEngine.Object.FindObjectsOfType<Items>().FirstOrDefault(i => i.Type == type);
	}

	static bool Noted(string text)
	{
		Transform ui = Scene.Find("GameUI/1").transform;
		// Every child of GameUI/1 is read as a UILabel, and a notice is matched by exact text.
		return Enumerable.Range(0, ui.childCount).Any(i => ui.GetChild(i).GetComponent<UILabel>().text == text);
	}

	[Fact]
	public void StagePlaysDownTheLanes()
	{
		Game.Boot();
		Game.Press("GameUI", "StartGame");
		// The countdown label reads 3 at the start and 2 a second later, and it is hidden after
		// three seconds.
		Assert.Equal("3", Game.Text("GameUI/1/6"));
		Game.Wait(1);
		Assert.Equal("2", Game.Text("GameUI/1/6"));
		Game.Wait(2);
		Assert.False(Game.Shown("GameUI/1/6"));
		Game.Wait(10.5f);
		// After the countdown, 10.5 seconds of play leave the timer at 00:49.
		Assert.Equal("00:49", Game.Text("Timer"));
		Assert.NotEmpty(Foes);
		Assert.False(Game.Shown("Difficulty/0"));
		P.AdminMode = true;
		// PlayTime counts down. Once it falls below 15, the difficulty markers, the SecondLabel
		// tween, fever and a BGM pitch of 2 are all expected.
		Assert.True(Until(() => EM.PlayTime < 15, 50));
		Assert.True(Game.Shown("Difficulty/0") && Game.Shown("Difficulty/1"));
		Assert.Equal("forward", Game.Get<TweenPosition>("SecondLabel").State);
		Assert.True(P.Fever);
		Assert.Equal(2, EM.BGM.pitch);
		Assert.True(EM.GetComponent<AudioSource>().isPlaying);
		P.AdminMode = false;
		int lives = GM.Life;
		// A new ExplosionParticle below y -10 marks something getting through, and with AdminMode
		// off it must cost a life.
		Func<int> ends = () => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "ExplosionParticle" && t.position.y < -10);
		int passed = ends();
		Assert.True(Until(() => ends() > passed, 10));
		Assert.True(GM.Life < lives);
	}

	[Fact]
	public void MoveAndShoot()
	{
		Start();
		Game.Press("GameUI", "pMoveLeft");
		Game.Press("GameUI", "pMoveLeft");
		// The index is clamped: two left moves end at 0, and four right moves from there stop at
		// 3.
		Assert.Equal(0, P.index);
		for(int i = 0; i < 4; i++)
			Game.Press("GameUI", "pMoveRight");
		Assert.Equal(3, P.index);
		Assert.True(Until(() => Foes.Count > 0, 3));
		Enemy e = Foes[0];
		Assert.True(Shoot(() => e.LaneNumber, () => e.Dead, 2));
		// One kill gives score 1, gold 1 and a fever bar of 0.05, and writes a best score of 1 to
		// PlayerPrefs.
		Assert.Equal(1, GM.Score);
		Assert.Equal(1, GM.Gold);
		Assert.Equal(0.05f, GM.GameUI.FeverBar.value, 3);
		Assert.Equal(1, PlayerPrefs.GetInt("P_BestScore"));
		GameObject o = e.gameObject;
		Assert.True(Until(() => !EM.EnemyList.Contains(o), 3));

		Game.Press("GameUI", "ChangeGun", "ItemWindow/0/9/1");
		Assert.Equal(2, P.GunType);
		Game.Press("GameUI", "pFireStart");
		HashSet<Bullet> shots = new HashSet<Bullet>();
		for(int f = 0; f < 60; f++)
		{
			// Bullets live across several frames, so they are gathered into a set. Sixty frames of
			// held fire with GunType 2 must give 8 to 12 distinct Platinum shots.
			shots.UnionWith(UnityEngine.Object.FindObjectsOfType<Bullet>().Where(b => b.name == "Platinum"));
			Engine.Step(1 / 60f);
		}
		Assert.InRange(shots.Count, 8, 12);
		Game.Press("GameUI", "pFireEnd");
		Assert.True(Until(() => !UnityEngine.Object.FindObjectsOfType<Bullet>().Any(b => b.name == "Platinum"), 1));
	}

	[Fact]
	public void BombBlowsUpWhereItBursts()
	{
		Game.Boot();
		PlayerPrefs.SetInt("P_Bombs", 1);
		Game.Press("GameUI", "StartGame");
		P.AdminMode = true;
		Enemy[] two = null;
		// Looks for a lane whose two lowest foes are under 2 units apart, so that one bomb can
		// catch both. Foes is sorted by y, so Take(2) picks the two lowest in each lane.
		Assert.True(Until(() => (two = Foes.GroupBy(e => e.LaneNumber).Select(g => g.Take(2).ToArray())
			.FirstOrDefault(g => g.Length == 2 && g[1].transform.position.y - g[0].transform.position.y < 2)) != null, 30));
		// Here done is just reaching the lane, so Shoot moves without firing at the pair.
		Assert.True(Shoot(() => two[0].LaneNumber, () => P.index == two[0].LaneNumber, 1));
		Game.Press("GameUI", "pFireBomb");
		Assert.Equal(0, GM.Bombs);
		// The default of 10 makes this check fail if the bomb count was never written.
		Assert.Equal(0, PlayerPrefs.GetInt("P_Bombs", 10));
		Assert.Equal("0", Game.Text("BombCount"));
		Assert.True(Until(() => two[0].Dead && two[1].Dead, 2));
		// Firing with no bombs left plays the colour tween and the sound on BombCount instead.
		Game.Press("GameUI", "pFireBomb");
		Assert.Equal("forward", Game.Get<TweenColor>("BombCount").State);
		Assert.True(Game.Get<AudioSource>("BombCount").isPlaying);
	}

	[Fact]
	public void ItemsInPlay()
	{
		Game.Boot();
		for(int i = 0; i < 4; i++)
			GM.AddItem(i, 2);
		Game.Press("GameUI", "StartGame");
		Game.Press("GameUI", "UseItem0");
		Assert.InRange(EM.FrozenTimer, 4.9f, 5);
		// A second freeze while frozen is not spent: the label still reads 1. The life item is
		// likewise kept at 2 while life is full, and only after LifeLoss does it restore the third
		// heart and drop to 1.
		Game.Press("GameUI", "UseItem0");
		Assert.Equal("1", Game.Text("ItemLabel0"));
		Game.Press("GameUI", "UseItem3");
		Assert.Equal("2", Game.Text("ItemLabel3"));
		GM.LifeLoss();
		Assert.False(Game.Shown("Hearts/2"));
		Game.Press("GameUI", "UseItem3");
		Assert.Equal(3, GM.Life);
		Assert.True(Game.Shown("Hearts/2"));
		Assert.Equal("1", Game.Text("ItemLabel3"));
		Game.Press("GameUI", "UseItem1");
		Assert.True(P.Fever);
		Assert.Equal(1, GM.GameUI.FeverBar.value, 1);
		Assert.Equal("1", Game.Text("ItemLabel1"));
		Game.Press("GameUI", "UseItem2");
		Assert.True(P.Shield);
		Assert.Equal(3, P.ShieldHealth);
		Assert.Equal("1", Game.Text("ItemLabel2"));
		Assert.Equal(1, GM.ItemPCS(1));
	}

	[Fact]
	public void PickupsRollDownTheLanes()
	{
		Game.Boot();
		PlayerPrefs.SetInt("PlayCount", 1);
		Game.Press("GameUI", "SetStage0");
		Game.Press("GameUI", "StartGame");
		GM.LifeLoss();
		// Items 5 and 4 are placed by hand in lane 1 and shot there. The first restores the lost
		// life and the second adds 10 gold.
		Items life = Pickup(5, 1);
		Assert.True(Shoot(() => 1, () => life == null, 2));
		Assert.Equal(3, GM.Life);
		Assert.True(Game.Shown("Hearts/2"));
		Items gold = Pickup(4, 1);
		Assert.True(Shoot(() => 1, () => gold == null, 2));
		Assert.Equal(10, GM.Gold);

		P.AdminMode = true;
		Items bomb = null;
		Assert.True(Until(() => (bomb = Rolling(ItemType.Bomb)) != null, 15));
		// PlayTime counts down, so the bomb pickup appears with 61 to 60 s left and the item
		// pickup with 50 to 49.9 s left.
		Assert.InRange(EM.PlayTime, 60, 61);
		Assert.True(Shoot(() => Lane(bomb), () => bomb == null, 4));
		// From the starting 10 bombs the pickup makes 11 and posts an Extra Bomb notice.
		Assert.Equal(11, GM.Bombs);
		Assert.True(Noted("Extra Bomb"));
		Items item = null;
		Assert.True(Until(() => (item = Rolling(ItemType.Item)) != null, 15));
		Assert.InRange(EM.PlayTime, 49.9f, 50);
		int id = item.ItemID;
		Assert.True(Shoot(() => Lane(item), () => item == null, 4));
		Assert.Equal(1, GM.ItemPCS(id));
		Assert.True(Noted("Extra " + ResourceBank.Instance.Items[id].name));
		// An item two lanes from the player (lane 3 when the index is 1) is never shot, and it
		// must still disappear within ten seconds.
		Items missed = Pickup(0, (P.index + 2) % 4);
		Assert.True(Until(() => missed == null, 10));
	}

	[Fact]
	public void FeverFillsAndDrains()
	{
		Start(true);
		Assert.True(Fight(() => P.Fever, 30));
		Assert.Equal(1, GM.GameUI.FeverBar.value, 1);
		Game.Press("GameUI", "pFire");
		Game.Wait(0.3f);
		Game.Press("GameUI", "pFire");
		// During fever a shot spawns bullets with BounceMode 1.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Bullet>(), b => b.BounceMode == 1);
		Assert.True(Until(() => !P.Fever, 11));
		Assert.Equal(0, GM.Fever);
		Assert.Equal(0, GM.GameUI.FeverBar.value);
	}

	[Fact]
	public void EnemyShotsAndFlasks()
	{
		Start();
		Assert.True(Until(() => Foes.Any(e => e.Shooters), 10));
		Enemy shooter = Foes.First(e => e.Shooters);
		// Standing under the shooter lets its shot cost a life within five seconds, while every
		// foe is still above y 0.
		Shoot(() => shooter.LaneNumber, () => P.index == shooter.LaneNumber, 1);
		Assert.True(Until(() => GM.Life < 3, 5));
		Assert.True(Foes.All(e => e.transform.position.y > 0));

		P.AdminMode = true;
		EnemyBlock flask = null;
		Assert.True(Until(() => (flask = UnityEngine.Object.FindObjectOfType<EnemyBlock>()) != null, 15));
		float dropped = EM.PlayTime;
		// The flask, an EnemyBlock, stops between y -3 and -2. PlayTime is noted when it first
		// appears.
		Assert.True(Until(() => flask.Stop, 8));
		Assert.InRange(flask.transform.position.y, -3, -2);
		Assert.True(Until(() => Foes.Any(e => e.Shooters && e.Stop), 20));
		shooter = Foes.First(e => e.Shooters && e.Stop);
		// The barrier is picked by using the shooter's lane number as an index into the
		// FindObjectsOfType result.
		Barrier barrier = UnityEngine.Object.FindObjectsOfType<Barrier>()[shooter.LaneNumber];
		float y = shooter.transform.position.y;
		Assert.True(Until(() => barrier.Health < 150, 2));
		// A stopped shooter holds its y while it wears the barrier down. Below 150 health the
		// barrier shows state 1 and at 0 state 2; only then does the shooter move more than one
		// unit down.
		Assert.Equal(y, shooter.transform.position.y);
		Assert.Equal(barrier.States[1], barrier.GetComponent<SpriteRenderer>().sprite);
		Assert.True(Until(() => barrier.Health == 0, 2));
		Assert.Equal(barrier.States[2], barrier.GetComponent<SpriteRenderer>().sprite);
		Assert.True(Until(() => shooter.transform.position.y < y - 1, 3));

		Assert.True(Until(() => flask == null, 30));
		// The flask lasts 30 s of PlayTime, within a tenth of a second.
		Assert.InRange(dropped - EM.PlayTime, 29.9f, 30.1f);
		EnemyBlock shot = UnityEngine.Object.FindObjectOfType<EnemyBlock>();
		Assert.True(Shoot(() => Lane(shot), () => shot == null, 3));
		// GameInit restores barriers to 300 health and their first sprite.
		Game.Press("GameUI", "GameInit");
		Assert.Equal(300, barrier.Health);
		Assert.Equal(barrier.States[0], barrier.GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void GameOverAndRetry()
	{
		Start();
		// Without AdminMode the player loses all three lives within 40 s of play.
		Assert.True(Until(() => GM.Life == 0, 40));
		Assert.Equal(GameMode.GameOver, GM.GameMode);
		Assert.True(Game.Shown("GameOver"));
		Assert.Equal(AnimationStatus.Die, P.AnimStatus);
		Game.Press("GameUI", "GameInit");
		Assert.Equal(GameMode.Playing, GM.GameMode);
		Assert.Equal(3, GM.Life);
		Assert.False(Game.Shown("GameOver"));
		Assert.True(Game.Shown("Hearts/2"));
		Assert.Empty(EM.EnemyList);
	}

	[Fact]
	public void StageClearAndNext()
	{
		Start(true);
		// AdminMode keeps LifeLoss from ending the run, so the mode leaves Playing through a clear
		// at PlayTime 0.
		Assert.True(Fight(() => GM.GameMode != GameMode.Playing, 150));
		Assert.True(Game.Shown("GameClear"));
		Assert.True(EM.PlayTime <= 0);
		Assert.Empty(EM.EnemyList);
		Assert.True(GameObject.Find("FireWork0") != null || GameObject.Find("FireWork1") != null);
		Assert.Equal(1, PlayerPrefs.GetInt("PlayCount"));
		Game.Press("GameUI", "ShowMyScore");
		Game.Press("GameUI", "NextStage");
		Assert.False(Game.Shown("Ranking"));
		Assert.Equal(GameMode.Playing, GM.GameMode);
		Assert.Equal(1, GM.CurrentStage);
		// NextStage moves CurrentStage from 0 to 1 and starts it with 70 s of PlayTime.
		Assert.Equal(70, EM.PlayTime, 0);
		GM.CurrentStage = 10;
		Game.Press("GameUI", "NextStage");
		Assert.Equal(1, GM.Stage);
		Assert.Equal(0, GM.CurrentStage);
		// From CurrentStage 10, NextStage moves on to stage 1 at CurrentStage 0, writes PlayCount
		// 10 and plays the intro for stage 1.
		Assert.Equal(10, PlayerPrefs.GetInt("PlayCount"));
		Assert.Equal("forward", Game.Get<TweenAlpha>("Ranking/5").State);
		Assert.Equal(ResourceBank.Instance.StageIntros[1], Game.Get<UI2DSprite>("Ranking/5/0").sprite2D);
	}

	[Fact]
	public void DamageRules()
	{
		Game.Boot();
		GM.AddItem(1);
		Game.Press("GameUI", "StartGame");
		GM.LifeLoss();
		Assert.Equal(AnimationStatus.Hit, P.AnimStatus);
		// A second LifeLoss during the Hit animation is ignored. After 0.52 s the player is Idle
		// again and the next hit counts.
		GM.LifeLoss();
		Assert.Equal(2, GM.Life);
		Game.Wait(0.52f);
		Assert.Equal(AnimationStatus.Idle, P.AnimStatus);
		GM.LifeLoss();
		Assert.Equal(1, GM.Life);
		Game.Press("GameUI", "UseItem2");
		for(int i = 3; i > 0; i--)
		{
			Assert.Equal(i, P.ShieldHealth);
			Assert.True(P.Shield);
			// Each hit on the shield lowers ShieldHealth from 3 toward 0 without touching Life.
			GM.LifeLoss();
		}
		Assert.False(P.Shield);
		Assert.Equal(1, GM.Life);
		P.AdminMode = true;
		Game.Wait(0.6f);
		GM.LifeLoss();
		Assert.Equal(1, GM.Life);

		Barrier barrier = UnityEngine.Object.FindObjectOfType<Barrier>();
		SpriteRenderer look = barrier.GetComponent<SpriteRenderer>();
		// Damage removes amount times the second argument. 300 - 50×2 = 200 keeps state 0; 200 -
		// 60 = 140 shows state 1; 140 - 100×2 would go below zero, but Health stops at 0 and shows
		// state 2.
		barrier.Damage(50, 2);
		Assert.Equal(200, barrier.Health);
		Assert.Equal(barrier.States[0], look.sprite);
		barrier.Damage(60, 1);
		Assert.Equal(barrier.States[1], look.sprite);
		barrier.Damage(100, 2);
		Assert.Equal(0, barrier.Health);
		Assert.Equal(barrier.States[2], look.sprite);
	}
}
