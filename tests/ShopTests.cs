/*
 * Covers the gold shop, the inventories, the billing client, pets and the pet room, saving across
 * boots, and the tutorial. Tests set starting gold, items and pets straight through PlayerPrefs or
 * GameManager, then press GameUI methods. UI gives the scene's GameUI, used for TutorialIndex and
 * the player. Two tests work with the save file HPInventory.sav2 in Game.Data, one rebooting on it
 * and one writing a foreign type into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static GameUI UI { get { return Scene.UI; } }

	[Fact]
	public void ItemShopSellsForGoldAndBuzzesWhenShort()
	{
		Game.Boot();
		PlayerPrefs.SetInt("P_Gold", 250);
		Game.Press("GameUI", "ItemWindow_ShowShop");
		Assert.True(Game.Shown("ItemWindow/1"));
		Assert.Equal(new[] { "100", "150", "200", "300" }, Enumerable.Range(0, 4).Select(i => Game.Text("ItemWindow/1/0/" + i + "/5")));
		Assert.Equal("250", Game.Text("ItemWindow/1/10/1"));
		// Buying item 1 costs 150: gold goes from 250 to 100 in prefs and on the label, and the
		// colour tween stays idle (empty State).
		Game.Press("GameUI", "BuyItem", "ItemWindow/1/0/1");
		Assert.Equal(1, Game.GM.ItemPCS(1));
		Assert.Equal(100, PlayerPrefs.GetInt("P_Gold"));
		Assert.Equal("100", Game.Text("ItemWindow/1/10/1"));
		Assert.Equal("", Game.Get<TweenColor>("ItemWindow/1/10/1").State);
		// With 100 gold, item 0 is not bought: the count and gold stay put and the gold label's
		// colour tween runs forward.
		Game.Press("GameUI", "BuyItem", "ItemWindow/1/0/0");
		Assert.Equal(0, Game.GM.ItemPCS(0));
		Assert.Equal(100, Game.GM.Gold);
		Assert.Equal("forward", Game.Get<TweenColor>("ItemWindow/1/10/1").State);
		Game.Press("GameUI", "UpdateGold");
		Assert.Equal("100", Game.Text("ItemWindow/1/8/1"));
		string[] tabs = { "ItemShop_ShowItems", "ItemShop_ShowGuns", "ItemShop_ShowGems" };
		// Each tab shows only its own panel under ItemWindow/1. Running from the last tab back to
		// the first checks that each press also hides the others.
		for(int t = 2; t >= 0; t--)
		{
			Game.Press("GameUI", tabs[t]);
			for(int i = 0; i < 3; i++)
				Assert.Equal(i == t, Game.Shown("ItemWindow/1/" + i));
		}
		Game.Press("GameUI", "ItemWindow_Close");
		Assert.False(Game.Shown("ItemWindow"));
	}

	[Fact]
	public void InventoryListsItemsAndChangesGun()
	{
		Game.Boot();
		Game.GM.AddItem(2, 3);
		Game.GM.AddItem(0);
		Game.Press("GameUI", "ItemWindow_ShowInventory");
		// Opening the inventory twice must still leave one row per owned item, here two.
		Game.Press("GameUI", "ItemWindow_ShowInventory");
		Assert.Equal(2, Game.Get<Transform>("ItemWindow/0/4").childCount);
		Assert.Equal(new[] { "Frenzy", ResourceBank.Instance.RetrieveItemDescription(2), "x3" }, new[] { 2, 3, 4 }.Select(c => Game.Text("ItemWindow/0/4/0/" + c)));
		Assert.Equal(new[] { "Freeze", ResourceBank.Instance.RetrieveItemDescription(0), "x1" }, new[] { 2, 3, 4 }.Select(c => Game.Text("ItemWindow/0/4/1/" + c)));
		// Gun slot 2 under ItemWindow/0/9 gives GunType 3 and slot 1 gives 2. Only the chosen slot
		// shows its marker at child 4.
		Game.Press("GameUI", "ChangeGun", "ItemWindow/0/9/2");
		Assert.Equal(3, UI.Player.GunType);
		Game.Press("GameUI", "ChangeGun", "ItemWindow/0/9/1");
		Assert.Equal(2, UI.Player.GunType);
		Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => Game.Shown("ItemWindow/0/9/" + i + "/4")));
		Game.Press("GameUI", "ShowGunInventory");
		Assert.False(Game.Shown("InventoryItem"));
		Assert.False(Game.Shown("InventoryGun/0") || Game.Shown("InventoryGun/1"));
		// The shared billing inventory is swapped for a fresh one, so marking gun_gold affects
		// only this check. The finally block puts it back for later tests, which run one at a
		// time.
		AndroidInventory shared = AndroidInAppPurchaseManager.Client.Inventory;
		try
		{
			AndroidInAppPurchaseManager.Client.Inventory = new AndroidInventory();
			AndroidInAppPurchaseManager.Client.Inventory.MarkPurchased("gun_gold");
			Game.Press("GameUI", "ShowGunInventory");
			Assert.True(Game.Shown("InventoryGun/1") && !Game.Shown("InventoryGun/0"));
		}
		finally
		{
			AndroidInAppPurchaseManager.Client.Inventory = shared;
		}
		Game.Press("GameUI", "ShowItemInventory");
		Assert.True(Game.Shown("InventoryItem") && !Game.Shown("InventoryGun"));
	}

	[Fact]
	public void GunPurchaseGoesToBillingAndBuysNothingUnpaid()
	{
		Game.Boot();
		Game.Press("GameUI", "BuyGun0");
		Game.Press("GameUI", "BuyGun1");
		// BuyGun0 and BuyGun1 ask billing for gun_platinum and gun_gold. The log records each as
		// unpaid, and neither is marked purchased.
		Assert.Contains("Purchase gun_platinum: unpaid, nothing bought", Game.Log);
		Assert.Contains("Purchase gun_gold: unpaid, nothing bought", Game.Log);
		Assert.False(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("gun_platinum"));
		Assert.False(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("gun_gold"));
	}

	[Fact]
	public void PetEggCosts500SpinsThenAddsThePet()
	{
		Game.Boot();
		Game.GM.Gold = 600;
		Game.Press("GameUI", "PetWindow_ShowRandom");
		Assert.True(Game.Shown("PetWindow/1") && !Game.Shown("PetWindow/0"));
		Assert.Equal("600", Game.Text("PetWindow/1/10/0"));
		// An egg costs 500, so the label and prefs drop from 600 to 100 at once. The pet is only
		// added between 4.5 and 5.5 s later.
		Game.Press("GameUI", "AddRandomPet");
		Assert.Equal("100", Game.Text("PetWindow/1/10/0"));
		Assert.Equal(100, PlayerPrefs.GetInt("P_Gold"));
		Game.Wait(4.5f);
		Assert.Empty(Game.GM.Pets);
		Game.Wait(1);
		PetData pet = Assert.Single(Game.GM.Pets);
		// The result label shows the localized pet name rather than its raw Pet_ key.
		Assert.Equal(Localization.Get(ResourceBank.Instance.Pets[pet.ID].name), Game.Text("PetWindow/1/2"));
		Assert.DoesNotContain("Pet_", Game.Text("PetWindow/1/2"));
		// With 100 gold a second spin is refused: the gold tween runs, no pet is added and gold
		// stays at 100.
		Game.Press("GameUI", "AddRandomPet");
		Assert.Equal("forward", Game.Get<TweenColor>("PetWindow/1/10").State);
		Game.Wait(6);
		Assert.Equal(1, Game.GM.Pets.Sum(p => p.Pcs));
		Assert.Equal(100, Game.GM.Gold);
	}

	[Fact]
	public void ChosenPetJoinsTheGameCirclesAndFreezesOnItsTimer()
	{
		Game.Boot();
		Game.GM.AddPet(0);
		// Two of pet 0 share one row marked x2, so there are two rows in all.
		Game.GM.AddPet(0);
		Game.GM.AddPet(1);
		Game.Press("GameUI", "PetWindow_ShowInventory");
		Assert.Equal(2, Game.Get<Transform>("PetWindow/0/3").childCount);
		Assert.Equal(new[] { "Bomb Bat", "Refills bomb Every 60 Seconds!", "x2" }, new[] { 2, 3, 4 }.Select(c => Game.Text("PetWindow/0/3/0/" + c)));
		Assert.Equal(new[] { "Frost Ghost", "Freezes Enemy Every 45 Seconds!", "x1" }, new[] { 2, 3, 4 }.Select(c => Game.Text("PetWindow/0/3/1/" + c)));
		// ChangePet on row 1 saves PetID 1 and sets the player's pet. Reopening the window marks
		// only row 1.
		Game.Press("GameUI", "ChangePet", "PetWindow/0/3/1");
		Assert.Equal(1, PlayerPrefs.GetInt("PetID"));
		Assert.Same(ResourceBank.Instance.Pets[1], UI.Player.Pet);
		Game.Press("GameUI", "PetWindow_ShowInventory");
		Assert.True(Game.Shown("PetWindow/0/3/1/5") && !Game.Shown("PetWindow/0/3/0/5"));
		Game.Press("GameUI", "PetWindow_Close");
		Assert.False(Game.Shown("PetWindow"));

		// Even with Player.Pet cleared before the start, the pet that joins the game has the
		// Freeze effect of the pet chosen above.
		UI.Player.Pet = null;
		UI.Player.AdminMode = true;
		Game.Press("GameUI", "ShowStage");
		Game.Press("GameUI", "StartGame");
		GameObject pet = UI.Player.PetObj;
		Assert.Equal(PetEffect.Freeze, pet.GetComponent<Pet>().Effect);
		Vector3 a = pet.transform.position;
		Game.Wait(0.5f);
		Vector3 b = pet.transform.position, centre = UI.Player.transform.position + new Vector3(-4, 6);
		Assert.NotEqual(a, b);
		// The pet moves around a point 4 left of and 6 above the player, staying 1.7 to 4.6 units
		// from it.
		Assert.InRange(Vector3.Distance(b, centre), 1.7f, 4.6f);
		// Freeze comes on a 45 s timer: it is not set after 44.5 s of play and is set after 45.5
		// s.
		Game.Wait(44);
		Assert.True(Game.GM.EnemyManager.FrozenTimer <= 0);
		Game.Wait(1);
		Assert.True(Game.GM.EnemyManager.FrozenTimer > 0);
	}

	[Fact]
	public void PetRoomLightsAndDescribesOwnedPetsOnly()
	{
		Game.Boot();
		Game.GM.AddPet(2);
		Game.Press("GameUI", "ShowPetRoom");
		Assert.Equal("forward", Game.Get<TweenPosition>("PetRoom").State);
		Game.Press("GameUI", "RefreshPetRoom");
		Assert.Equal(ResourceBank.Instance.Pets.Length, Game.Get<Transform>("PetRoomList").childCount);
		for(int i = 0; i < 4; i++)
		{
			// Only pet 2, which is owned, is drawn in white with its name. The others are
			// half-transparent black with an empty name.
			Assert.Equal(i == 2 ? Color.white : new Color(0, 0, 0, 0.5f), Game.Get<UI2DSprite>("PetRoomList/" + i + "/0").color);
			Assert.Equal(i == 2 ? "Frenzy Cat" : "", Game.Text("PetRoomList/" + i + "/1"));
		}
		Game.Press("GameUI", "ShowPetRoomDescription", "PetRoomList/2");
		Assert.True(Game.Shown("PetRoomList/2/3"));
		Assert.Equal(ResourceBank.Instance.Pets[2].GetComponent<Pet>().ReturnDescription(), Game.Text("PetRoomList/2/3"));
		// Asking for unowned pet 3's description hides pet 2's and shows none for 3.
		Game.Press("GameUI", "ShowPetRoomDescription", "PetRoomList/3");
		Assert.False(Game.Shown("PetRoomList/2/3") || Game.Shown("PetRoomList/3/3"));
		Game.Press("GameUI", "HidePetRoom");
		Assert.Equal("reverse", Game.Get<TweenPosition>("PetRoom").State);
	}

	[Fact]
	public void SavedItemsPetsAndPrefsComeBackAtTheNextStart()
	{
		Game.Boot();
		PlayerPrefs.SetInt("P_Gold", 1000);
		Game.Press("GameUI", "ItemWindow_ShowShop");
		// Gold 1000 minus 300 for the life item and 500 for the egg leaves 200. The one bomb fired
		// below takes bombs from 10 to 9.
		Game.Press("GameUI", "BuyItem", "ItemWindow/1/0/3");
		Game.Press("GameUI", "PetWindow_ShowRandom");
		Game.Press("GameUI", "AddRandomPet");
		Game.Wait(5.5f);
		int pet = Assert.Single(Game.GM.Pets).ID;
		Game.Press("GameUI", "StartGame");
		Game.Press("GameUI", "pFireBomb");
		Game.Press("GameUI", "GoToMainMenu");
		// These prefs are written after play ends and must still be read at the next boot.
		PlayerPrefs.SetInt("P_BestScore", 42);
		PlayerPrefs.SetInt("PlayCount", 12);
		Assert.True(File.Exists(Path.Combine(Game.Data, "HPInventory.sav2")));

		Game.Boot(data: Game.Data);
		Assert.Equal(200, Game.GM.Gold);
		Assert.Equal(9, Game.GM.Bombs);
		Assert.Equal(42, Game.GM.BestScore);
		Game.Press("GameUI", "ItemWindow_ShowInventory");
		Assert.Equal("Life x1", Game.Text("ItemWindow/0/4/0/2") + " " + Game.Text("ItemWindow/0/4/0/4"));
		Assert.Equal(pet, Assert.Single(Game.GM.Pets).ID);
		Game.Press("GameUI", "ShowStage");
		// PlayCount 12 is enough to unlock stage 2 on the map.
		Assert.True(Game.Get<BoxCollider>("Stage/2/0").enabled);
	}

	[Fact]
	public void SaveFileWithUnexpectedTypeIsRefused()
	{
		Game.Boot();
		// A serialized Uri replaces the inventory, so ReadInventory meets a type it refuses and
		// throws.
		using(Stream s = File.Create(Path.Combine(Game.Data, "HPInventory.sav2")))
			new BinaryFormatter().Serialize(s, new Uri("http://example.com/"));
		SerializationException e = Assert.Throws<SerializationException>(() => Game.GM.ReadInventory());
		Assert.Contains("Unexpected type in save file", e.Message);
	}

	[Fact]
	public void TutorialStepsAdvanceAsThePlayerActsInOrder()
	{
		Game.Boot(tutorial: true);
		// TutorialGifts gives 1000 gold and 10 of each of the four items.
		Game.Press("GameUI", "TutorialGifts");
		Assert.Equal(1000, Game.GM.Gold);
		Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(10, Game.GM.ItemPCS(i)));
		Game.Press("GameUI", "NextTutorial");
		// Steps advance only on their own action, in order: fire, move left, fire.
		Game.Press("GameUI", "pFire");
		Assert.Equal(1, UI.TutorialIndex);
		Game.Press("GameUI", "pMoveLeft");
		Assert.Equal(2, UI.TutorialIndex);
		Game.Press("GameUI", "pFire");
		Assert.Equal(3, UI.TutorialIndex);
		// Step 3 puts eight enemies under EnemyManager's child 5.
		Assert.Equal(8, Game.GM.EnemyManager.transform.GetChild(5).childCount);
		Game.Press("GameUI", "pFireBomb");
		KillAll(4);
		// Neither the bomb pressed at step 3 nor UseItem1 at step 4 is spent. The bomb fired once
		// enemies are back drops Bombs to 9.
		Game.Press("GameUI", "UseItem1");
		Assert.Equal(10, Game.GM.ItemPCS(2));
		Assert.Equal(10, Game.GM.Bombs);
		while(Game.GM.EnemyManager.EnemyList.Count == 0)
			Game.Wait(0.1f);
		Game.Press("GameUI", "pFireBomb");
		Assert.Equal(9, Game.GM.Bombs);
		KillAll(5);
		// At steps 5 and 6 one of the two item presses is spent and the other is not. The counts
		// show UseItem1 spending item 2 and UseItem0 spending item 0, and fever confirms step 5.
		Game.Press("GameUI", "UseItem0");
		Game.Press("GameUI", "UseItem1");
		Assert.Equal(new[] { 10, 9 }, new[] { Game.GM.ItemPCS(0), Game.GM.ItemPCS(2) });
		Assert.True(UI.Player.Fever);
		KillAll(6);
		Game.Press("GameUI", "UseItem2");
		Game.Press("GameUI", "UseItem0");
		Assert.Equal(new[] { 9, 10 }, new[] { Game.GM.ItemPCS(0), Game.GM.ItemPCS(1) });
		KillAll(7);
		Game.Press("GameUI", "UseItem3");
		Game.Press("GameUI", "UseItem2");
		// At step 7, UseItem3 then UseItem2 reach step 8 with a shield. A further UseItem3 reaches
		// step 9 and leaves PlayTime at 10.
		Assert.Equal(8, UI.TutorialIndex);
		Assert.True(UI.Player.Shield);
		Game.Press("GameUI", "UseItem3");
		Assert.Equal(9, UI.TutorialIndex);
		Assert.Equal(10, Game.GM.EnemyManager.PlayTime, 1);
	}

	// Shoots every enemy down until the lanes are empty and the next step comes
	static void KillAll(int step)
	{
		// Runs for up to 3600 frames. Each frame it aims at the first live enemy in EnemyList, or
		// fires in place when there is none, and it stops once TutorialIndex reaches step.
		for(int f = 0; f < 60 * 60 && UI.TutorialIndex < step; f++)
		{
			Enemy e = Game.GM.EnemyManager.EnemyList.Where(o => o != null).Select(o => o.GetComponent<Enemy>()).FirstOrDefault(o => !o.Dead);
			int lane = e == null ? UI.Player.index : e.LaneNumber;
			Game.Press("GameUI", lane < UI.Player.index ? "pMoveLeft" : lane > UI.Player.index ? "pMoveRight" : "pFire");
		}
		Assert.Equal(step, UI.TutorialIndex);
	}

	[Fact]
	public void SkipTutorialMarksItPlayedAndLoadsTheNextScene()
	{
		Game.Boot(tutorial: true);
		Game.Press("GameUI", "SkipTutorial");
		// Skipping stores TutorialPlayed = 1 and loads Load2, leaving the game in MainMenu.
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialPlayed"));
		Assert.Equal("Load2", Engine.LoadedScene);
		Assert.Equal(GameMode.MainMenu, Game.GM.GameMode);
	}
}
