/*
 * Acts as the single MonoBehaviour behind the game's on-screen interface. Button handlers set
 * input flags on Player, read and write the shared GameManager.Instance state (Gold, items, pets,
 * Stage, CurrentStage, GameMode), and refresh labels, sprites and tweened panels that are found by
 * child index under the inspector-assigned GameObjects. Saved progress lives in PlayerPrefs under
 * keys such as P_Gold, PetID and PlayCount, and several methods reload Gold from P_Gold before
 * using it. Update handles the per-frame work: Escape-to-pause, automatic fire, the start
 * countdown label, the timed random-pet reveal started by AddRandomPet and, in tutorial mode, the
 * pointer that glides to the current step. The tutorial is a linear sequence counted by
 * TutorialIndex, and input handlers advance it only when the expected step is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameUI : MonoBehaviour {
	/// <summary>
	/// Current tutorial step. NextTutorial increments it, input handlers compare it against fixed
	/// step numbers, and Update moves the pointer toward child TutorialIndex + 1 of Tutorial.
	/// </summary>
	[HideInInspector]
	public int TutorialIndex;
	/// <summary>
	/// Each NextTutorial call resets it to 10, and Update counts it down while in tutorial mode.
	/// </summary>
	[HideInInspector]
	public float TutorialChangeTimer;
	
	/// <summary>
	/// When true, Start runs GameInit and item and bomb buttons work only on their own tutorial
	/// step. Update then drives the tutorial pointer instead of the countdown label and the pet
	/// reveal.
	/// </summary>
	public bool TutorialMode;
	public GameObject Prefab_Notification;

	public Sprite Sprite_Mute;
	public Sprite Sprite_UnMute;

	/// <summary>
	/// Indexed by stage number 0 to 2 in SetStage0, SetStage1 and SetStage2.
	/// </summary>
	public Sprite[] StageIntroBG;

	public Player Player;
	public UILabel Score;
	public UILabel BestScore;
	public UILabel BombCount;
	public UILabel StageLevelLabel;
	public UILabel ItemLabel0;
	public UILabel ItemLabel1;
	public UILabel ItemLabel2;
	public UILabel ItemLabel3;
	public UILabel CoinCount;
	public UILabel GemCount;

	public GameObject Hearts;
	public GameObject GameOver;
	public GameObject PauseUI;
	public GameObject MainMenu;
	public GameObject Ranking;
	public GameObject RankingList;
	public GameObject Timer;
	public GameObject Shop;
	public GameObject GameClear;
	public GameObject Difficulty;
	public GameObject SecondLabel;
	public GameObject PetWindow;
	public GameObject MapWindow;
	public GameObject ItemMenu;
	public GameObject ItemWindow;
	public GameObject PetRoom;
	public GameObject PetRoomList;
	public GameObject MapPlayer;
	public GameObject InventoryItem;
	public GameObject InventoryGun;
	public GameObject Tutorial;
	public GameObject Stage;

	public UIProgressBar FeverBar;
	/// <summary>
	/// Value is a percentage, so 75 becomes 0.75 on the bar; dividing by a float literal keeps the
	/// fraction instead of truncating to 0.
	/// </summary>
	public void UpdateFeverBar(int Value) {
		FeverBar.value = Value / 100.0f;
	}

	public UI2DSprite MuteButton;
	public UI2DSprite SkillButton;

	/// <summary>
	/// Grants 1000 gold and ten each of item ids 0 through 3, then refreshes the four item
	/// counters.
	/// </summary>
	public void TutorialGifts() {
		GameManager.Instance.Gold += 1000;
		GameManager.Instance.AddItem(0, 10);
		GameManager.Instance.AddItem(1, 10);
		GameManager.Instance.AddItem(2, 10);
		GameManager.Instance.AddItem(3, 10);

		UpdateItemPCS();
	}

	/// <summary>
	/// In tutorial mode the game is initialised immediately; otherwise only the mute sprite is
	/// synced with AudioListener.pause. Localization is Korean when the system language is Korean
	/// and English for every other language.
	/// </summary>
	void Start() {
		if(!TutorialMode)
			UpdateMuteButton();
		else {
			GameInit();
		}
		if(Application.systemLanguage == SystemLanguage.Korean) {
			Localization.language = "Korean";
		}
		else {
			Localization.language = "English";
		}

		// Cached for Update, which also looks it up again whenever the reference is null.
		EnemyManager = FindObjectOfType<EnemyManager>();
	}

	/// <summary>
	/// Set only for gun type 2; while it stays true, Update calls pFire every frame during play, so
	/// a held button gives continuous fire.
	/// </summary>
	bool FiringAuto;
	public void pFireStart() {
		if(Player.GunType == 2) {
			FiringAuto = true;
		}
	}
	public void pFireEnd() {
		FiringAuto = false;
	}

	/// <summary>
	/// Uses item 0 without refreshing the counters and without any tutorial check.
	/// </summary>
	public void UseItem() {
		Player.UseItem(0);
	}

	/// <summary>
	/// The buttons UseItem0 to UseItem3 map to item ids 0, 2, 1 and 3, matching the label order in
	/// UpdateItemPCS. In tutorial mode each button works only on its own step (6, 5, 7 and 8
	/// respectively), and the counters are not refreshed.
	/// </summary>
	public void UseItem0() {
		if(TutorialMode) {
			if(TutorialIndex == 6)
				Player.UseItem(0);
			else
				return;
		}
		else {
			Player.UseItem(0);
			UpdateItemPCS();
		}	
	}

	public void UseItem1() {
		if(TutorialMode) {
			if(TutorialIndex == 5)
				Player.UseItem(2);
			else
				return;
		}
		else {
			Player.UseItem(2);
			UpdateItemPCS();
		}	
	}

	public void UseItem2() {
		if(TutorialMode) {
			// Steps 7 and 8 advance the tutorial when the item is used; UseItem0 and UseItem1 do
			// not call NextTutorial themselves.
			if(TutorialIndex == 7) {
				Player.UseItem(1);
				NextTutorial();
			}
			else
				return;
		}
		else {
			Player.UseItem(1);
			UpdateItemPCS();
		}
	}

	public void UseItem3() {
		if(TutorialMode) {
			if(TutorialIndex == 8) {
				Player.UseItem(3);
				NextTutorial();
			}
			else
				return;
		}
		else {
			Player.UseItem(3);
			UpdateItemPCS();
		}	
	}

	public void NextTutorial() {
		TutorialIndex++;
		TutorialChangeTimer = 10;
		// Child 0 is the moving pointer and the last child is never toggled, so only children 1 to
		// childCount - 2 are switched. Exactly the one at TutorialIndex + 1 is shown; for example,
		// reaching step 3 shows child 4.
		for(int i = 1; i < Tutorial.transform.childCount - 1; i++) {
			if(i == TutorialIndex + 1) {
				Tutorial.transform.GetChild(i).gameObject.SetActive(true);
			}
			else {
				Tutorial.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		// Reaching step 9 sets the enemy manager's PlayTime to 10.
		if(TutorialIndex == 9) {
			FindObjectOfType<EnemyManager>().PlayTime = 10;
		}
	}

	public void SkipTutorial() {
		// Marks the tutorial as played, then routes through the Load2 scene, with NextScene naming
		// Main as the destination.
		PlayerPrefs.SetInt("TutorialPlayed", 1);
		PlayerPrefs.SetString("NextScene", "Main");
		GameManager.Instance.GameMode = GameMode.MainMenu;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Load2");
	}

	public void PlayCharaVox() {
	}

	//STORE

	public void BuyGun0() {
		// Starts an Android in-app purchase for this product id. ShowGunInventory later reads
		// ownership of the same ids.
		AndroidInAppPurchaseManager.Client.Purchase ("gun_platinum");
	}

	public void BuyGun1() {
		AndroidInAppPurchaseManager.Client.Purchase ("gun_gold");
	}

	public void ShowItemInventory() {
		InventoryGun.SetActive(false);
		InventoryItem.SetActive(true);
	}

	public void ShowGunInventory() {
		InventoryGun.SetActive(true);
		InventoryItem.SetActive(false);


		// Gun slot 0 mirrors ownership of gun_platinum and slot 1 mirrors gun_gold. Both are
		// re-evaluated each time the tab is shown.
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("gun_platinum")) {
			InventoryGun.transform.GetChild(0).gameObject.SetActive(true);
		}
		else {
			InventoryGun.transform.GetChild(0).gameObject.SetActive(false);
		}
		if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("gun_gold")) {
			InventoryGun.transform.GetChild(1).gameObject.SetActive(true);
		}
		else {
			InventoryGun.transform.GetChild(1).gameObject.SetActive(false);
		}
	}

	//NOTIFICATIONS

	public void MakeNotification(string Message, Vector3 Position) {
		// Spawned at the given world position and parented to the in-game HUD (child 1), the same
		// object that ShowMainGameUI toggles.
		GameObject temp = Instantiate(Prefab_Notification, Position, Quaternion.Euler(0, 0, 0));
		temp.transform.parent = transform.GetChild(1);
		// Assigning transform.parent keeps the world transform, so the local scale is reset to one
		// to undo the parent's scaling.
		temp.transform.localScale = Vector3.one;
		temp.GetComponent<UILabel>().text = Message;
	}

	public void ShowMainGameUI(bool Show = true) {
		transform.GetChild(1).gameObject.SetActive(Show);
	}

	/// <summary>
	/// Hides the description widgets (children 2 and 3) on every other pet-room entry and records
	/// G's position; if G is not in the list the index stays 0. The description is shown only when
	/// GameManager reports that pet as existing.
	/// </summary>
	public void ShowPetRoomDescription(GameObject G) {
		int index = 0;
		for(int i = 0; i < PetRoomList.transform.childCount; i++) {
			if(PetRoomList.transform.GetChild(i).gameObject != G) {
				PetRoomList.transform.GetChild(i).GetChild(2).gameObject.SetActive(false);
				PetRoomList.transform.GetChild(i).GetChild(3).gameObject.SetActive(false);
			}
			else {
				index = i;
			}	
		}
		if(GameManager.Instance.PetExists(index)) {
			G.transform.GetChild(2).gameObject.SetActive(true);
			G.transform.GetChild(3).gameObject.SetActive(true);
			G.transform.GetChild(3).GetComponent<UILabel>().text = ResourceBank.Instance.Pets[index].GetComponent<Pet>().ReturnDescription();
		}
	}

	public void UpdateItemPCS() {
		// Label order differs from item id order: ItemLabel1 shows item 2 and ItemLabel2 shows
		// item 1.
		ItemLabel0.text = GameManager.Instance.ItemPCS(0).ToString();
		ItemLabel1.text = GameManager.Instance.ItemPCS(2).ToString();
		ItemLabel2.text = GameManager.Instance.ItemPCS(1).ToString();
		ItemLabel3.text = GameManager.Instance.ItemPCS(3).ToString();
	}

	//PETROOM

	public void ShowPetRoom() {
		PetRoom.GetComponent<TweenPosition>().PlayForward();
	}

	public void HidePetRoom() {
		PetRoom.GetComponent<TweenPosition>().PlayReverse();
	}

	public void RefreshPetRoom() {
		//Create the items
		GameManager.Instance.ReadInventory();
		// Ids of owned pets. Entries whose ResourceBank index is in this list are drawn in full
		// colour with their localised name; the rest are drawn as a half-transparent black
		// silhouette with no name.
		List<int> Owned = new List<int>();
		for(int i = 0; i < GameManager.Instance.Pets.Count; i++) {
			Owned.Add(GameManager.Instance.Pets[i].ID);
		}

		// Entry 0 anchors the grid at (-400, 550) and is the template that missing entries are
		// cloned from.
		PetRoomList.transform.GetChild(0).localPosition = new Vector3(-400, 550, 0);
		PetRoomList.transform.GetChild(0).GetChild(0).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Pets[0].GetComponent<SpriteRenderer>().sprite;
		PetRoomList.transform.GetChild(0).GetChild(0).GetComponent<UI2DSprite>().color = (Owned.Contains(0)) ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0.5f);
		PetRoomList.transform.GetChild(0).GetChild(1).GetComponent<UILabel>().text = (Owned.Contains(0)) ? Localization.Get(ResourceBank.Instance.Pets[0].name) : string.Empty;
	
		for(int i = 1; i < ResourceBank.Instance.Pets.Length; i++) {
			GameObject temp;
			// Existing entries are reused and only the shortfall is instantiated, so repeated
			// refreshes do not keep adding children.
			if(i < PetRoomList.transform.childCount) {
				temp = PetRoomList.transform.GetChild(i).gameObject;
			}
			else {
				temp = Instantiate(PetRoomList.transform.GetChild(0).gameObject, PetRoomList.transform);
			}

			// The grid has three columns 400 apart and rows 410 apart going down. Pet 4 gets
			// column 1 and row 1, which is (0, 140) once added to the anchor.
			int PosX = i % 3;
			int PosY = i / 3;

			temp.transform.localPosition = PetRoomList.transform.GetChild(0).localPosition + Vector3.down * (410 * PosY) + Vector3.right * 400 * PosX;
			temp.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Pets[i].GetComponent<SpriteRenderer>().sprite;
			temp.transform.GetChild(0).GetComponent<UI2DSprite>().color = (Owned.Contains(i)) ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0.5f);
			temp.transform.GetChild(1).GetComponent<UILabel>().text = (Owned.Contains(i)) ? Localization.Get(ResourceBank.Instance.Pets[i].name) : string.Empty;

		}

		// Every description starts hidden; ShowPetRoomDescription reveals one at a time.
		for(int i = 0; i < PetRoomList.transform.childCount; i++) {
			PetRoomList.transform.GetChild(i).GetChild(2).gameObject.SetActive(false);
			PetRoomList.transform.GetChild(i).GetChild(3).gameObject.SetActive(false);
		}
	}

	//PetWindow

	public void ChangePet_First() {
		if(PlayerPrefs.GetInt("PetID", -1) == -1) {
			Player.Pet = null;
		}
		else {
			GameManager.Instance.ReadInventory();
			Player.Pet = ResourceBank.Instance.Pets[GameManager.Instance.Pets[PlayerPrefs.GetInt("PetID", -1)].ID];

			if(PetWindow.activeSelf) {
				GameObject temp = PetWindow.transform.GetChild(0).GetChild(3).GetChild(PlayerPrefs.GetInt("PetID", -1)).gameObject;
				temp.GetComponent<UI2DSprite>().color = Color.green;
				temp.GetComponent<UIButton>().defaultColor = temp.GetComponent<UIButton>().hover = temp.GetComponent<UIButton>().pressed = Color.green;
				temp.transform.GetChild(5).gameObject.SetActive(true);
			}

		}
	}

	/// <summary>
	/// Finds Obj's row index (0 if not found) and resets every other row to white, with a grey
	/// pressed colour and a hidden marker. It then equips the pet at that inventory position and
	/// saves the position as PetID. Row order must match GameManager.Instance.Pets, which is how
	/// PetWindow_ShowInventory builds it.
	/// </summary>
	public void ChangePet(GameObject Obj) {
		int index = 0;
		for(int i = 0; i < PetWindow.transform.GetChild(0).GetChild(3).childCount; i++) {
			if(PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).gameObject == Obj) {
				index = i;
				break;
			}
		}
		for(int i = 0; i < PetWindow.transform.GetChild(0).GetChild(3).childCount; i++) {
			if(i != index) {
				PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).GetChild(5).gameObject.SetActive(false);
				PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<UI2DSprite>().color = new Color(1, 1, 1);
				PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<UIButton>().defaultColor =
				PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<UIButton>().hover = 
				new Color(1, 1, 1);
				PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<UIButton>().pressed = new Color(0.5f, 0.5f, 0.5f);
			}
		}

		Player.Pet = ResourceBank.Instance.Pets[GameManager.Instance.Pets[index].ID];
		PlayerPrefs.SetInt("PetID", index);

		Obj.GetComponent<UI2DSprite>().color = Color.green;
		Obj.GetComponent<UIButton>().defaultColor = Obj.GetComponent<UIButton>().hover = Obj.GetComponent<UIButton>().pressed = Color.green;
		Obj.transform.GetChild(5).gameObject.SetActive(true);
	}

	public void ChangeItem(GameObject Obj) {
	}

	/// <summary>
	/// Gun rows live under ItemWindow child 0, child 9. Row n selects GunType n + 1, so the second
	/// row gives type 2, the automatic weapon that pFireStart handles. The chosen row turns green
	/// with marker child 4 shown, and every other row goes back to white.
	/// </summary>
	public void ChangeGun(GameObject Obj) {
		int index = 0;
		for(int i = 0; i < ItemWindow.transform.GetChild(0).GetChild(9).childCount; i++) {
			if(ItemWindow.transform.GetChild(0).GetChild(9).GetChild(i).gameObject == Obj) {
				index = i;
				break;
			}
		}

		Player.GunType = index + 1;

		Obj.GetComponent<UIButton>().defaultColor = new Color(0, 1, 0);
		Obj.GetComponent<UI2DSprite>().color = new Color(0, 1, 0);
		Obj.transform.GetChild(4).gameObject.SetActive(true);

		for(int i = 0; i < ItemWindow.transform.GetChild(0).GetChild(9).childCount; i++) {
			if(ItemWindow.transform.GetChild(0).GetChild(9).GetChild(i).gameObject != Obj) {
				ItemWindow.transform.GetChild(0).GetChild(9).GetChild(i).gameObject.GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
				ItemWindow.transform.GetChild(0).GetChild(9).GetChild(i).gameObject.GetComponent<UI2DSprite>().color = new Color(1, 1, 1);
				ItemWindow.transform.GetChild(0).GetChild(9).GetChild(i).GetChild(4).gameObject.SetActive(false);
			}
		}
	}

	public void BuyItem(GameObject Obj) {
		// Gold is reloaded from P_Gold first so the check uses the saved amount. Obj is matched
		// against the first four shop rows, and an unmatched object falls back to item 0.
		GameManager.Instance.Gold = PlayerPrefs.GetInt("P_Gold", 0);
		int index = 0;
		for(int i = 0; i < 4; i++) {
			if(ItemWindow.transform.GetChild(1).GetChild(0).GetChild(i).gameObject == Obj) {
				index = i;
				break;
			}
		}

		// The price must be strictly below the gold: with 100 gold, an item priced 100 takes the
		// buzzer branch.
		if(ResourceBank.Instance.Items[index].GetComponent<Items>().Price < GameManager.Instance.Gold) {
			GameManager.Instance.Gold -= ResourceBank.Instance.Items[index].GetComponent<Items>().Price;

			GameManager.Instance.AddItem(index, 1);
			// The new balance is saved right away so later reloads from P_Gold see it.
			PlayerPrefs.SetInt("P_Gold", GameManager.Instance.Gold);
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.UIStart, Camera.main.transform.position);
			ItemWindow.transform.GetChild(1).GetChild(10).GetChild(1).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
		}
		else {
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.UIBuzzer, Camera.main.transform.position);
			ItemWindow.transform.GetChild(1).GetChild(10).GetChild(1).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
			// The tween is rewound before playing so the flash repeats on every failed attempt.
			ItemWindow.transform.GetChild(1).GetChild(10).GetChild(1).GetComponent<TweenColor>().ResetToBeginning();
			ItemWindow.transform.GetChild(1).GetChild(10).GetChild(1).GetComponent<TweenColor>().PlayForward();
		}
	}

	public void UpdateBombs() {
		BombCount.text = GameManager.Instance.Bombs.ToString();
	}

	public void ShowSecLabel() {
		SecondLabel.GetComponent<TweenPosition>().ResetToBeginning();
		SecondLabel.GetComponent<TweenPosition>().PlayForward();
	}

	/// <summary>
	/// Flips AudioListener.pause. Sprite_Mute is shown while audio plays and Sprite_UnMute while it
	/// is paused, the same pairing that UpdateMuteButton uses.
	/// </summary>
	public void Mute() {
		if(AudioListener.pause) {
			MuteButton.sprite2D = Sprite_Mute;
			AudioListener.pause = false;
		}
		else {
			MuteButton.sprite2D = Sprite_UnMute;
			AudioListener.pause = true;
		}
	}

	/// <summary>
	/// State of the random pet reveal. -10 means idle, values above 0 are the seconds left in the
	/// 5-second spin, and values in between mark the single frame in which Update finishes the
	/// reveal.
	/// </summary>
	float AddPetTimer = -10;
	public void AddRandomPet() {
		// Costs 500 gold and requires strictly more than 500.
		if(GameManager.Instance.Gold > 500) {
			GameManager.Instance.Gold-= 500;
			PetWindow.transform.GetChild(1).GetChild(10).GetChild(0).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
			PlayerPrefs.SetInt("P_Gold", GameManager.Instance.Gold);
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.UIStart, Camera.main.transform.position);
			// Starting the 5-second timer hands control to Update, which slows the spin and grants
			// the pet when the timer expires. Child 9 is hidden and the collider on child 3 is
			// disabled until Update restores them.
			AddPetTimer = 5;
			PetWindow.transform.GetChild(1).GetChild(9).gameObject.SetActive(false);
			PetWindow.transform.GetChild(1).GetChild(3).GetComponent<BoxCollider>().enabled = false;
			PetWindow.transform.GetChild(1).GetChild(5).GetComponent<TweenRotation>().enabled = PetWindow.transform.GetChild(1).GetChild(1).GetComponent<TweenRotation>().enabled = true;
			PetWindow.transform.GetChild(1).GetChild(7).GetComponent<TweenAlpha>().PlayForward();
			PetWindow.transform.GetChild(1).GetChild(8).GetComponent<ParticleSystem>().Play();
		}
		else {
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.UIBuzzer, Camera.main.transform.position);
			PetWindow.transform.GetChild(1).GetChild(10).GetComponent<TweenColor>().ResetToBeginning();
			PetWindow.transform.GetChild(1).GetChild(10).GetComponent<TweenColor>().PlayForward();
		}
	}

	/// <summary>
	/// GameManager.AddRandomPet grants the pet and returns its ResourceBank index, whose sprite and
	/// localised name fill the reveal slot. Update calls this once when the reveal timer runs out.
	/// </summary>
	public void AddRandomPetActual() {
		int Index = GameManager.Instance.AddRandomPet();
		GameObject Temp = ResourceBank.Instance.Pets[Index];
		PetWindow.transform.GetChild(1).GetChild(1).GetComponent<UI2DSprite>().sprite2D = Temp.GetComponent<SpriteRenderer>().sprite;
		PetWindow.transform.GetChild(1).GetChild(2).GetComponent<UILabel>().text = Localization.Get(Temp.name);
	}

	/// <summary>
	/// Opens the pet window on its random-draw page (child 1) with the gold display refreshed, and
	/// hides the inventory page (child 0).
	/// </summary>
	public void PetWindow_ShowRandom() {
		GameManager.Instance.ReadInventory();
		PetWindow.SetActive(true);
		PetWindow.GetComponent<TweenPosition>().PlayForward();
		PetWindow.transform.GetChild(0).gameObject.SetActive(false);
		PetWindow.transform.GetChild(1).gameObject.SetActive(true);
		PetWindow.transform.GetChild(1).GetChild(10).GetChild(0).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
	}

	public void PetWindow_ShowInventory() {
		GameManager.Instance.ReadInventory();
		PetWindow.SetActive(true);
		PetWindow.GetComponent<TweenPosition>().PlayForward();
		PetWindow.transform.GetChild(0).gameObject.SetActive(true);
		PetWindow.transform.GetChild(1).gameObject.SetActive(false);
		PetWindow.transform.GetChild(0).GetChild(5).GetChild(0).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();

		// Rows above index 0 are destroyed from the end. Destroy only takes effect at the end of
		// the frame, so each row is also detached, leaving just the template in the container
		// while the new rows are built.
		for(int i = PetWindow.transform.GetChild(0).GetChild(3).childCount - 1; i > 0; i--) {
			Destroy(PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).gameObject);
			PetWindow.transform.GetChild(0).GetChild(3).GetChild(i).parent = null;
		}

		GameObject Temp = PetWindow.transform.GetChild(0).GetChild(3).GetChild(0).gameObject;

		Temp.GetComponent<UIButton>().defaultColor = Temp.GetComponent<UIButton>().hover = new Color(1, 1, 1);
		Temp.GetComponent<UIButton>().pressed = new Color(0.5f, 0.5f, 0.5f);
		Temp.transform.GetChild(5).gameObject.SetActive(false);


		// Row i is a clone of the template placed at y = 450 - 500 * i, so row 1 sits at -50 and
		// row 2 at -550. Each row shows the sprite, localised name, description and count of the
		// pet at inventory position i, and turns green if it is the equipped pet.
		for(int i = 1; i < GameManager.Instance.Pets.Count; i++) {
			GameObject Temp2 = Instantiate(PetWindow.transform.GetChild(0).GetChild(3).GetChild(0).gameObject);
			Temp2.transform.parent = PetWindow.transform.GetChild(0).GetChild(3);
			Temp2.transform.localPosition = new Vector3(0, 450 - i * 500, 0);
			Temp2.transform.localScale = Vector3.one;
			Temp2.transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Pets[GameManager.Instance.Pets[i].ID].GetComponent<SpriteRenderer>().sprite;
			Temp2.transform.GetChild(2).GetComponent<UILabel>().text = Localization.Get(ResourceBank.Instance.Pets[GameManager.Instance.Pets[i].ID].name);
			Temp2.transform.GetChild(3).GetComponent<UILabel>().text = ResourceBank.Instance.Pets[GameManager.Instance.Pets[i].ID].GetComponent<Pet>().ReturnDescription();
			Temp2.transform.GetChild(4).GetComponent<UILabel>().text = "x" + GameManager.Instance.Pets[i].Pcs.ToString();
			Temp2.SetActive(true);

			if(Player.Pet != null) {
				if(ResourceBank.Instance.Pets[GameManager.Instance.Pets[i].ID] == Player.Pet) {
					UIButton Button = Temp2.GetComponent<UIButton>();
					Button.defaultColor = Button.hover = Button.pressed = new Color(0, 1, 0);
					Temp2.transform.GetChild(5).gameObject.SetActive(true);
					Debug.Log("Green!");
				}
			}
		}

		// The template itself becomes row 0 at y = 450. It is filled last because it was the clone
		// source, and it is hidden when there are no pets.
		if(GameManager.Instance.Pets.Count > 0) {
			GameObject Temp2 = PetWindow.transform.GetChild(0).GetChild(3).GetChild(0).gameObject;
			Temp2.SetActive(true);
			Temp2.transform.localPosition = new Vector3(0, 450, 0);
			Temp2.transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Pets[GameManager.Instance.Pets[0].ID].GetComponent<SpriteRenderer>().sprite;
			Temp2.transform.GetChild(2).GetComponent<UILabel>().text = Localization.Get(ResourceBank.Instance.Pets[GameManager.Instance.Pets[0].ID].name);
			Temp2.transform.GetChild(3).GetComponent<UILabel>().text = ResourceBank.Instance.Pets[GameManager.Instance.Pets[0].ID].GetComponent<Pet>().ReturnDescription();
			Temp2.transform.GetChild(4).GetComponent<UILabel>().text = "x" + GameManager.Instance.Pets[0].Pcs.ToString();

			if(Player.Pet != null) {
				if(ResourceBank.Instance.Pets[GameManager.Instance.Pets[0].ID] == Player.Pet) {
					UIButton Button = Temp2.GetComponent<UIButton>();
					Button.defaultColor = Button.hover = Button.pressed = new Color(0, 1, 0);
					Temp2.transform.GetChild(5).gameObject.SetActive(true);
				}
			}
		}
		else {
			GameObject Temp2 = PetWindow.transform.GetChild(0).GetChild(3).GetChild(0).gameObject;
			Temp2.SetActive(false);
		}

		// Reapplies the saved PetID highlight and the equipped pet over the freshly built rows.
		ChangePet_First();
	}

	public void PetWindow_Close() {
		// The tween is rewound before deactivating so the next open slides in from the start.
		PetWindow.GetComponent<TweenPosition>().ResetToBeginning();
		PetWindow.SetActive(false);
	}

	public void ItemWindow_Close() {
		ItemWindow.GetComponent<TweenPosition>().ResetToBeginning();
		ItemWindow.SetActive(false);
	}

	/// <summary>
	/// Opens the item window on the shop page (child 1) and reloads Gold from P_Gold. It then
	/// writes the prices of items 0 to 3 into child 5 of the four shop rows.
	/// </summary>
	public void ItemWindow_ShowShop() {
		GameManager.Instance.ReadInventory();
		ItemWindow.SetActive(true);
		ItemWindow.GetComponent<TweenPosition>().PlayForward();

		GameManager.Instance.Gold = PlayerPrefs.GetInt("P_Gold", 0);

		ItemWindow.transform.GetChild(0).gameObject.SetActive(false);
		ItemWindow.transform.GetChild(1).gameObject.SetActive(true);
		ItemWindow.transform.GetChild(1).GetChild(10).GetChild(1).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();

		for(int i = 0; i < 4; i++) {
			ItemWindow.transform.GetChild(1).GetChild(0).GetChild(i).GetChild(5).GetComponent<UILabel>().text = ResourceBank.Instance.Items[i].GetComponent<Items>().Price.ToString();
		}
	}

	/// <summary>
	/// The three shop tabs are exclusive: items, guns and gems are children 0, 1 and 2 of the shop
	/// page.
	/// </summary>
	public void ItemShop_ShowItems() {
		ItemWindow.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
		ItemWindow.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
		ItemWindow.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
	}

	public void ItemShop_ShowGuns() {
		ItemWindow.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
		ItemWindow.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
		ItemWindow.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
	}

	public void ItemShop_ShowGems() {
		ItemWindow.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
		ItemWindow.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
		ItemWindow.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
	}

	/// <summary>
	/// Rebuilds the owned-item list the same way as the pet inventory. The template at index 0 is
	/// kept, rows 1 and up are destroyed, and each further Inventory entry gets a clone placed 500
	/// units below the previous row.
	/// </summary>
	public void ItemWindow_ShowInventory() {
		GameManager.Instance.ReadInventory();
		ItemWindow.SetActive(true);
		ItemWindow.GetComponent<TweenPosition>().PlayForward();

		ItemWindow.transform.GetChild(0).gameObject.SetActive(true);
		GameManager.Instance.Gold = PlayerPrefs.GetInt("P_Gold", 0);

		ItemWindow.transform.GetChild(0).GetChild(5).GetChild(1).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
		ItemWindow.transform.GetChild(1).gameObject.SetActive(false);

		// Destroy takes effect at the end of the frame, and the template at index 0 is never
		// removed.
		for(int i = 1; i < ItemWindow.transform.GetChild(0).GetChild(4).childCount; i++) {
			Destroy(ItemWindow.transform.GetChild(0).GetChild(4).GetChild(i).gameObject);
		}

		for(int i = 1; i < GameManager.Instance.Inventory.Count; i++) {
			GameObject Temp2 = Instantiate(ItemWindow.transform.GetChild(0).GetChild(4).GetChild(0).gameObject);
			Temp2.transform.parent = ItemWindow.transform.GetChild(0).GetChild(4);
			Temp2.transform.localPosition = new Vector3(0, 450 - i * 500, 0);
			Temp2.transform.localScale = Vector3.one;
			Temp2.transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Items[GameManager.Instance.Inventory[i].ID].GetComponent<SpriteRenderer>().sprite;
			Temp2.transform.GetChild(2).GetComponent<UILabel>().text = Localization.Get(ResourceBank.Instance.Items[GameManager.Instance.Inventory[i].ID].name);
			Temp2.transform.GetChild(3).GetComponent<UILabel>().text = ResourceBank.Instance.RetrieveItemDescription(GameManager.Instance.Inventory[i].ID);

			Temp2.transform.GetChild(4).GetComponent<UILabel>().text = "x" + GameManager.Instance.Inventory[i].Pcs.ToString();
			Temp2.SetActive(true);
		
		}

		// The template is reused as row 0 for the first entry, or hidden when the inventory is
		// empty.
		if(GameManager.Instance.Inventory.Count > 0) {
			GameObject Temp2 = ItemWindow.transform.GetChild(0).GetChild(4).GetChild(0).gameObject;
			Temp2.SetActive(true);
			Temp2.transform.localPosition = new Vector3(0, 450, 0);
			Temp2.transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.Items[GameManager.Instance.Inventory[0].ID].GetComponent<SpriteRenderer>().sprite;
			Temp2.transform.GetChild(2).GetComponent<UILabel>().text = Localization.Get(ResourceBank.Instance.Items[GameManager.Instance.Inventory[0].ID].name);
			Temp2.transform.GetChild(3).GetComponent<UILabel>().text =  ResourceBank.Instance.RetrieveItemDescription(GameManager.Instance.Inventory[0].ID);
			Temp2.transform.GetChild(4).GetComponent<UILabel>().text = "x" + GameManager.Instance.Inventory[0].Pcs.ToString();
		}
		else {
			GameObject Temp2 = ItemWindow.transform.GetChild(0).GetChild(4).GetChild(0).gameObject;
			Temp2.SetActive(false);
		}
	}

	/// <summary>
	/// Shows 0, 1 or 2 difficulty markers; any other value leaves them as they are.
	/// </summary>
	public void UpdateDifficulty(int i = 0) {
		if(i == 0) {
			Difficulty.transform.GetChild(0).gameObject.SetActive(false);
			Difficulty.transform.GetChild(1).gameObject.SetActive(false);
		}
		if(i == 1) {
			Difficulty.transform.GetChild(0).gameObject.SetActive(true);
			Difficulty.transform.GetChild(1).gameObject.SetActive(false);
		}
		if(i == 2) {
			Difficulty.transform.GetChild(0).gameObject.SetActive(true);
			Difficulty.transform.GetChild(1).gameObject.SetActive(true);
		}
	}

	public void UpdateGold() {
		// Refreshes the label at ItemWindow child 1, child 8, child 1 from the in-memory Gold,
		// without reloading P_Gold.
		ItemWindow.transform.GetChild(1).GetChild(8).GetChild(1).GetComponent<UILabel>().text = GameManager.Instance.Gold.ToString();
	}

	public void ShowGameClear() {
		GameClear.SetActive(true);
		GameClear.GetComponent<TweenScale>().ResetToBeginning();
		GameClear.GetComponent<TweenScale>().PlayForward();

		GameClear.GetComponent<TweenRotation>().ResetToBeginning();
		GameClear.GetComponent<TweenRotation>().PlayForward();

		// CurrentStage is advanced before the progress check, so clearing level 2 of stage 0 tests
		// 0 * 10 + 3.
		GameManager.Instance.CurrentStage++;

		// PlayCount is saved progress in the form stage * 10 + level. It grows by one only when
		// the level just reached is at or beyond it: with PlayCount 3 and Stage 0, reaching level
		// 3 raises it to 4, while reaching level 2 again leaves it unchanged.
		if(GameManager.Instance.Stage * 10 + GameManager.Instance.CurrentStage >= PlayerPrefs.GetInt("PlayCount")) {
			PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);
		}
	}

	public void ShowShop() {
		Shop.SetActive(true);
		Shop.GetComponent<TweenScale>().ResetToBeginning();
		Shop.GetComponent<TweenScale>().PlayForward();
		Shop.GetComponent<TweenRotation>().ResetToBeginning();
		Shop.GetComponent<TweenRotation>().PlayForward();
	}

	public void HideShop() {
		Shop.SetActive(false);
	}

	public void UpdateMuteButton() {	
		if(AudioListener.pause)
			MuteButton.sprite2D = Sprite_UnMute;
		else
			MuteButton.sprite2D = Sprite_Mute;
	}

	public void UpdateTimer(float Seconds) {
		// Formats as minutes:seconds with two digits each: 125.7 seconds gives s = 5 and m = 2,
		// shown as 02:05.
		int s = (int)(Seconds % 60);
		int m = (int)(Seconds / 60);
		Timer.GetComponent<UILabel>().text = string.Format("{0,2:00}:{1,2:00}", m, s);
	}

	public void ShowRanking() {
		// Fills the top four rows from GameManager.RankingData, so at least four entries must
		// exist. The entry flagged Player is written to row 4 with its 1-based rank, and if
		// several entries are flagged, the last one wins.
		RankingData[] temp = GameManager.Instance.RankingData().ToArray();
		for(int i = 0; i < 4; i++) {
			GameObject Temp2 = RankingList.transform.GetChild(i).gameObject;
			Temp2.transform.GetChild(0).GetComponent<UILabel>().text = temp[i].Name;
			Temp2.transform.GetChild(1).GetComponent<UILabel>().text = temp[i].Score.ToString();
		}
		for(int i = 0; i < temp.Length; i++) {
			if(temp[i].Player == true) {
				GameObject Temp2 = RankingList.transform.GetChild(4).gameObject;
				Temp2.transform.GetChild(0).GetComponent<UILabel>().text = (i + 1).ToString();
				Temp2.transform.GetChild(1).GetComponent<UILabel>().text = temp[i].Name;
				Temp2.transform.GetChild(2).GetComponent<UILabel>().text = temp[i].Score.ToString();
			}
		}

		GameClear.SetActive(false);


		// Depth puts the list panel (child 1) above the score panel (child 2). The opening tweens
		// run only if Ranking was closed; otherwise only the depth swap happens.
		if(Ranking.activeSelf == false) {
			Ranking.SetActive(true);
			Ranking.transform.GetChild(1).GetComponent<UIPanel>().depth = 5;
			Ranking.transform.GetChild(2).GetComponent<UIPanel>().depth = 4;
			Ranking.GetComponent<TweenAlpha>().ResetToBeginning();
			Ranking.GetComponent<TweenAlpha>().PlayForward();
			Ranking.GetComponent<TweenScale>().ResetToBeginning();
			Ranking.GetComponent<TweenScale>().PlayForward();
			Ranking.GetComponent<TweenRotation>().ResetToBeginning();
			Ranking.GetComponent<TweenRotation>().PlayForward();
		}
		else {
			Ranking.transform.GetChild(1).GetComponent<UIPanel>().depth = 5;
			Ranking.transform.GetChild(2).GetComponent<UIPanel>().depth = 4;
		}

		// Child 4 of Ranking is shown only after a game over.
		if(GameManager.Instance.GameMode == GameMode.GameOver) {
			Ranking.transform.GetChild(4).gameObject.SetActive(true);
		}
		else {
			Ranking.transform.GetChild(4).gameObject.SetActive(false);
		}
	}

	public void ShowMyScore() {
		// Fills the personal score panel from the Player-flagged ranking entry, together with the
		// current and best scores. It then raises that panel above the list, the reverse of
		// ShowRanking's depths.
		RankingData[] temp = GameManager.Instance.RankingData().ToArray();
		for(int i = 0; i < temp.Length; i++) {
			if(temp[i].Player == true) {
				GameObject Temp2 = Ranking.transform.GetChild(2).gameObject;
				Temp2.transform.GetChild(1).GetComponent<UILabel>().text = temp[i].Name;
				Temp2.transform.GetChild(2).GetComponent<UILabel>().text = GameManager.Instance.Score.ToString();
				Temp2.transform.GetChild(3).GetComponent<UILabel>().text = GameManager.Instance.BestScore.ToString();
			}
		}
		GameClear.SetActive(false);
		if(Ranking.activeSelf == false) {
			Ranking.SetActive(true);
			Ranking.transform.GetChild(1).GetComponent<UIPanel>().depth = 4;
			Ranking.transform.GetChild(2).GetComponent<UIPanel>().depth = 5;
			Ranking.GetComponent<TweenAlpha>().ResetToBeginning();
			Ranking.GetComponent<TweenAlpha>().PlayForward();
			Ranking.GetComponent<TweenScale>().ResetToBeginning();
			Ranking.GetComponent<TweenScale>().PlayForward();
			Ranking.GetComponent<TweenRotation>().ResetToBeginning();
			Ranking.GetComponent<TweenRotation>().PlayForward();
		}
		else {
			Ranking.transform.GetChild(1).GetComponent<UIPanel>().depth = 4;
			Ranking.transform.GetChild(2).GetComponent<UIPanel>().depth = 5;
		}

		// The level label shows raw PlayCount, which is the combined stage * 10 + level progress.
		Ranking.transform.GetChild(2).GetChild(4).GetComponent<UILabel>().text = "Lv. " + PlayerPrefs.GetInt("PlayCount", 0);

		if(GameManager.Instance.GameMode == GameMode.GameOver) {
			Ranking.transform.GetChild(4).gameObject.SetActive(true);
		}
		else {
			Ranking.transform.GetChild(4).gameObject.SetActive(false);
		}
	}

	public void NextStage() {
		// The condition reduces to CurrentStage >= 10 with Stage below 2. After the tenth level of
		// a stage, the intro overlay (last child of Ranking) fades in, Stage advances,
		// CurrentStage resets to 0 and PlayCount is set to the new stage's base, for example 10
		// after stage 0. Otherwise the next level starts at once.
		if((GameManager.Instance.Stage + 1) * 10 <= GameManager.Instance.Stage * 10 + GameManager.Instance.CurrentStage && GameManager.Instance.Stage < 2) {
			Ranking.transform.GetChild(Ranking.transform.childCount - 1).GetComponent<TweenAlpha>().ResetToBeginning();
			Ranking.transform.GetChild(Ranking.transform.childCount - 1).GetComponent<TweenAlpha>().PlayForward();
			GameManager.Instance.Stage++;
			GameManager.Instance.CurrentStage = 0;
			PlayerPrefs.SetInt("PlayCount", GameManager.Instance.Stage * 10);
			Ranking.transform.GetChild(Ranking.transform.childCount - 1).GetChild(0).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.StageIntros[GameManager.Instance.Stage];
		}
		else
			NextStageActual();
	}

	/// <summary>
	/// Closes the ranking screen and reinitialises the game for the current Stage and CurrentStage.
	/// </summary>
	public void NextStageActual() {
		Ranking.SetActive(false);
		GameManager.Instance.Initialize();
	}

	public void HideRanking() {
		Ranking.SetActive(false);
		GoToMainMenu();
	}

	public void StartGame() {
		MapWindow.GetComponent<TweenPosition>().PlayReverse();
		MainMenu.GetComponent<TweenPosition>().PlayForward();

		// GameMode is set to Playing before Initialize runs.
		GameManager.Instance.GameMode = GameMode.Playing;
		GameManager.Instance.Initialize();
	}


	public void GoToMap() {
		// Play time is whole seconds split into minutes and zero-padded seconds: 125 seconds reads
		// 2 : 05. The map marker is placed on waypoint CurrentStage of the first map (child 0 of
		// the map container).
		int sec = (int)GameManager.Instance.EnemyManager.ReturnPlayTime();
		int min = sec / 60;
		sec %= 60;

		MainMenu.GetComponent<TweenPosition>().PlayForward();
		MapWindow.GetComponent<TweenPosition>().PlayForward();
		MapWindow.transform.GetChild(3).GetChild(2).GetComponent<UILabel>().text = min + " : " + string.Format("{0,2:D2}", sec);
		StageLevelLabel.text = "Lv. " + GameManager.Instance.CurrentStage;
		MapPlayer.transform.position = MapWindow.transform.GetChild(0).GetChild(0).GetChild(GameManager.Instance.CurrentStage).position;
	}

	public void MapToMainMenu() {
		MainMenu.GetComponent<TweenPosition>().PlayReverse();
		MapWindow.GetComponent<TweenPosition>().PlayReverse();
	}

	public void SetStage0() {
		// Selects stage 0 on the map: intro background 0, its title, only the first map shown, and
		// the marker on the current level.
		MapWindow.transform.GetChild(3).GetChild(0).GetComponent<UI2DSprite>().sprite2D = StageIntroBG[0];
		MapWindow.transform.GetChild(3).GetChild(1).GetComponent<UILabel>().text = Localization.Get("Label_PumpkinVillage");
		MapWindow.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
		MapWindow.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
		MapWindow.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
		GameManager.Instance.Stage = 0;
		
		// A PlayCount up to 10 picks the level within stage 0 as PlayCount % 10, so 7 gives level
		// 7 and 10 wraps to 0. Above 10 the marker goes back to level 0.
		if(PlayerPrefs.GetInt("PlayCount", 0) > 10) {
			GameManager.Instance.CurrentStage = 0;
		}
		else {
			GameManager.Instance.CurrentStage = PlayerPrefs.GetInt("PlayCount", 0) % 10;
		}
		MapPlayer.transform.position = MapWindow.transform.GetChild(0).GetChild(0).GetChild(GameManager.Instance.CurrentStage).position;	
		
		// The stage intro sprite goes on child 1 of the Stage panel's last child.
		Stage.transform.GetChild(Stage.transform.childCount - 1).GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.StageIntros[GameManager.Instance.Stage];
	}

	public void SetStage1() {
		MapWindow.transform.GetChild(3).GetChild(0).GetComponent<UI2DSprite>().sprite2D = StageIntroBG[1];
		MapWindow.transform.GetChild(3).GetChild(1).GetComponent<UILabel>().text = Localization.Get("Label_CandyFactory");
		MapWindow.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		MapWindow.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
		MapWindow.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
		GameManager.Instance.Stage = 1;
		// Stage 1 levels start at PlayCount 10, so PlayCount 14 gives level 4. ShowStage enables
		// the collider under Stage child 2 only from PlayCount 10.
		GameManager.Instance.CurrentStage = PlayerPrefs.GetInt("PlayCount", 0) - 10;

		// From PlayCount 20 the level is past 9, beyond the ten waypoints. The marker is then
		// hidden and child 10 of the stage 1 map is shown instead.
		if(GameManager.Instance.CurrentStage > 9) {
			MapPlayer.SetActive(false);
			MapWindow.transform.GetChild(0).GetChild(1).GetChild(10).gameObject.SetActive(true);
		}
		else {
			MapPlayer.SetActive(true);
			MapWindow.transform.GetChild(0).GetChild(1).GetChild(10).gameObject.SetActive(false);
			MapPlayer.transform.position = MapWindow.transform.GetChild(0).GetChild(1).GetChild(GameManager.Instance.CurrentStage).position;
		}

		Stage.transform.GetChild(Stage.transform.childCount - 1).GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.StageIntros[GameManager.Instance.Stage];
	}

	public void SetStage2() {
		MapWindow.transform.GetChild(3).GetChild(0).GetComponent<UI2DSprite>().sprite2D = StageIntroBG[2];
		MapWindow.transform.GetChild(3).GetChild(1).GetComponent<UILabel>().text = Localization.Get("Label_CastleDracula");
		MapWindow.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		MapWindow.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
		MapWindow.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);

		GameManager.Instance.Stage = 2;
		// Stage 2 always places the marker at level 0.
		GameManager.Instance.CurrentStage = 0;
		MapPlayer.transform.position = MapWindow.transform.GetChild(0).GetChild(2).GetChild(GameManager.Instance.CurrentStage).position;

		Stage.transform.GetChild(Stage.transform.childCount - 1).GetChild(1).GetComponent<UI2DSprite>().sprite2D = ResourceBank.Instance.StageIntros[GameManager.Instance.Stage];
	}

	public void StagetoMap() {
		MapWindow.GetComponent<TweenPosition>().PlayForward();
		Stage.GetComponent<TweenPosition>().PlayReverse();

			// Builds the same time text as GoToMap but writes it to child 2 of the map window, and
			// the level label here is 1-based.
			int sec = (int)GameManager.Instance.EnemyManager.ReturnPlayTime();
			int min = sec / 60;
			sec %= 60;

		MainMenu.GetComponent<TweenPosition>().PlayForward();
		MapWindow.GetComponent<TweenPosition>().PlayForward();
		MapWindow.transform.GetChild(2).GetChild(2).GetComponent<UILabel>().text = min + " : " + string.Format("{0,2:D2}", sec);
		StageLevelLabel.text = "Lv. " + (GameManager.Instance.CurrentStage + 1);
	}

	public void StagetoMainMenu() {
		MainMenu.GetComponent<TweenPosition>().PlayReverse();
		Stage.GetComponent<TweenPosition>().PlayReverse();
	}

	public void ShowStage() {
		// Applies the saved pet before play through ChangePet_First. The element under Stage child
		// 2 is clickable and fully opaque only once PlayCount reaches 10; below that it is dimmed
		// to 0.3 alpha with its collider off.
		Stage.GetComponent<TweenPosition>().PlayForward();
		ChangePet_First();
		if(PlayerPrefs.GetInt("PlayCount", 0) >= 10) {
			Stage.transform.GetChild(2).GetChild(0).GetComponent<BoxCollider>().enabled = true;
			Stage.transform.GetChild(2).GetComponent<UIPanel>().alpha = 1;
		}
		else {
			Stage.transform.GetChild(2).GetChild(0).GetComponent<BoxCollider>().enabled = false;
			Stage.transform.GetChild(2).GetComponent<UIPanel>().alpha = 0.3f;
		}

		// Rewinds the intro sprite's fade so it plays again from the start.
		Stage.transform.GetChild(Stage.transform.childCount - 1).GetChild(1).GetComponent<TweenAlpha>().ResetToBeginning();
	}

	public void MaptoStage() {
		MapWindow.GetComponent<TweenPosition>().PlayReverse();
		Stage.GetComponent<TweenPosition>().PlayForward();

		Stage.transform.GetChild(Stage.transform.childCount - 1).GetChild(1).GetComponent<TweenAlpha>().ResetToBeginning();
	}

	public void GoToMainMenu() {
		// Overlays and the HUD are hidden before TerminateGame, and GameMode is set to MainMenu
		// afterwards.
		PauseUI.SetActive(false);
		GameOver.SetActive(false);
		GameClear.SetActive(false);

		ShowMainGameUI(false);
		MainMenu.GetComponent<TweenPosition>().PlayReverse();
		GameManager.Instance.TerminateGame();
		GameManager.Instance.GameMode = GameMode.MainMenu;
	}

	public void ShowPause() {
		// Returns early when already paused, so repeated Escape presses do not restart the tweens.
		if(GameManager.Instance.GameMode != GameMode.Paused)
			GameManager.Instance.PauseGame();
		else
			return;

		PauseUI.SetActive(true);
		PauseUI.GetComponent<TweenAlpha>().ResetToBeginning();
		PauseUI.GetComponent<TweenAlpha>().PlayForward();
		PauseUI.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
		PauseUI.transform.GetChild(0).GetComponent<TweenPosition>().PlayForward();
	}

	public void ShowGameOver() {
		GameOver.SetActive(true);
		GameOver.GetComponent<TweenAlpha>().ResetToBeginning();
		GameOver.GetComponent<TweenAlpha>().PlayForward();

		// Each of the first four children of GameOver slides in from its start position.
		for(int i = 0; i < 4; i++) {
			GameOver.transform.GetChild(i).GetComponent<TweenPosition>().ResetToBeginning();
			GameOver.transform.GetChild(i).GetComponent<TweenPosition>().PlayForward();
		}
	}

	public void Resume() {
		PauseUI.SetActive(false);
		// ResumeGame is called only when the mode is not already Playing.
		if(GameManager.Instance.GameMode != GameMode.Playing)
			GameManager.Instance.ResumeGame();
	}

	public void GameInit() {
		PauseUI.SetActive(false);
		GameOver.SetActive(false);
		GameManager.Instance.Initialize();
	}

	public void pMoveLeft() {
		// Movement sets flags on Player; at tutorial step 1 either direction advances the
		// tutorial.
		Player.MoveLeft = true;
		if(TutorialIndex == 1 && TutorialMode)
			NextTutorial();
	}

	public void pMoveRight() {
		Player.MoveRight = true;
		if(TutorialIndex == 1 && TutorialMode)
			NextTutorial();
	}

	public void pFire() {
		Player.Fire = true;
		// At tutorial step 2, the first shot spawns the bowling enemies and advances the tutorial.
		if(TutorialIndex == 2 && TutorialMode) {
			FindObjectOfType<EnemyManager>().SpawnBowlingEnemies();
			NextTutorial();
		}
	}

	public void pFireBomb() {
		// In tutorial mode the bomb fires only on step 4, whatever the bomb count. Outside the
		// tutorial a bomb needs a positive count; with none left, the counter flashes and plays
		// its sound.
		if(TutorialMode) {
			if(TutorialIndex == 4) {
				Player.FireBomb = true;
			}
		}
		else {
			if(GameManager.Instance.Bombs > 0) {
				Player.FireBomb = true;
			}
			else {
				BombCount.GetComponent<TweenColor>().ResetToBeginning();
				BombCount.GetComponent<TweenColor>().PlayForward();
				BombCount.GetComponent<AudioSource>().Play();
			}
		}
	}

	public void SwitchControl(GameObject G1, GameObject G2) {
		// Keeps G1 and G2 mutually exclusive, swapping which one is active based on G1's current
		// state.
		if(G1.activeSelf == true) {
			G1.SetActive(false);
			G2.SetActive(true);
		}
		else {
			G1.SetActive(true);
			G2.SetActive(false);
		}
	}

	public void UpdateHeart(int Life) {
		// Shows the first Life of the three hearts, so Life must not exceed the heart count. At
		// one life, the first heart's colour and scale tweens play as a warning; otherwise they
		// are rewound and disabled.
		for(int i = 0; i < 3; i++) {
			Hearts.transform.GetChild(i).gameObject.SetActive(false);
		}
		for(int i = 0; i < Life; i++) {
			Hearts.transform.GetChild(i).gameObject.SetActive(true);
		}
	
		if(Life == 1) {
			Hearts.transform.GetChild(0).GetComponent<TweenColor>().PlayForward();
			Hearts.transform.GetChild(0).GetComponent<TweenScale>().PlayForward();
		}
		else {
			Hearts.transform.GetChild(0).GetComponent<TweenColor>().ResetToBeginning();
			Hearts.transform.GetChild(0).GetComponent<TweenScale>().ResetToBeginning();
			Hearts.transform.GetChild(0).GetComponent<TweenColor>().enabled = false;
			Hearts.transform.GetChild(0).GetComponent<TweenScale>().enabled = false;
		}
	}

	public void UpdateScore(int p_Score) {
		Score.text = string.Format("{0}", p_Score);
		// Also refreshes the coin label from Gold on every score change.
		CoinCount.text = GameManager.Instance.Gold.ToString();
	}

	public void UpdateBestScore(int p_BestScore) {
		// Zero-padded to six digits, so 1234 shows as 001234.
		BestScore.text = string.Format("{0,6:000000}", p_BestScore);
	}

	public void ResetCountDown() {
		// Re-shows and replays the countdown label (HUD child 6), which Update fills from
		// HoldTimer and hides once it runs out.
		transform.GetChild(1).GetChild(6).gameObject.SetActive(true);
		transform.GetChild(1).GetChild(6).GetComponent<TweenScale>().ResetToBeginning();
		transform.GetChild(1).GetChild(6).GetComponent<TweenScale>().PlayForward();
	}

	EnemyManager EnemyManager;
	void Update() {
		if(GameManager.Instance.GameMode == GameMode.Playing) {
			// Escape pauses only during play, and not while the enemy manager's hold timer is
			// still counting.
			if(Input.GetKeyDown(KeyCode.Escape) && EnemyManager.HoldTimer <= 0 ) {
				ShowPause();
			}
		}

		if(EnemyManager == null)
			EnemyManager = FindObjectOfType<EnemyManager>();

		//Cheats

		if(Input.GetKeyDown(KeyCode.Alpha3)) {
			// Sets PlayCount to 40, which ShowStage, SetStage0 and SetStage1 read as progress.
			PlayerPrefs.SetInt("PlayCount", 40);
		}

		// Continuous fire for gun type 2, held from pFireStart until pFireEnd.
		if(FiringAuto && GameManager.Instance.GameMode == GameMode.Playing) {
			pFire();
		}

		if(!TutorialMode) {
			if(EnemyManager.HoldTimer > 0) {
				// Shows the next whole second, so 2.3 seconds left displays 3.
				transform.GetChild(1).GetChild(6).GetComponent<UILabel>().text = Mathf.Ceil(EnemyManager.HoldTimer).ToString();
			}
			else {
				transform.GetChild(1).GetChild(6).gameObject.SetActive(false);
			}
				
			if(AddPetTimer > 0) {
				AddPetTimer -= Time.deltaTime;
				// As AddPetTimer falls from 5 to 0, the durations shrink toward zero and child 7
				// darkens. At 2.5 seconds left, child 5 turns once per 0.05 s, child 6 once per 5
				// s, and the overlay alpha is 0.5.
				PetWindow.transform.GetChild(1).GetChild(5).GetComponent<TweenRotation>().duration = AddPetTimer / 5 * 0.1f;
				PetWindow.transform.GetChild(1).GetChild(6).GetComponent<TweenRotation>().duration = AddPetTimer / 5 * 10;
				PetWindow.transform.GetChild(1).GetChild(7).GetComponent<UI2DSprite>().color = new Color(0, 0, 0, (5 - AddPetTimer) / 5);
			}
			else if(AddPetTimer > -10) {
				PetWindow.transform.GetChild(1).GetChild(9).gameObject.SetActive(true);
				PetWindow.transform.GetChild(1).GetChild(3).GetComponent<BoxCollider>().enabled = true;
				PetWindow.transform.GetChild(1).GetChild(7).GetComponent<TweenAlpha>().ResetToBeginning();
				PetWindow.transform.GetChild(1).GetChild(8).GetComponent<ParticleSystem>().Stop();
				PetWindow.transform.GetChild(1).GetChild(5).transform.localRotation = Quaternion.Euler(0, 0, 0);
				PetWindow.transform.GetChild(1).GetChild(1).transform.localRotation = Quaternion.Euler(0, 0, 0);
				PetWindow.transform.GetChild(1).GetChild(5).GetComponent<TweenRotation>().enabled = PetWindow.transform.GetChild(1).GetChild(1).GetComponent<TweenRotation>().enabled = false;
				PetWindow.transform.GetChild(1).GetChild(6).GetComponent<TweenRotation>().duration = 30;
				AddRandomPetActual();
				AddPetTimer = -10;
			}	
		}
		else {
			// The pointer moves 10% of the remaining distance each frame toward the current step's
			// child, so it slows as it approaches.
			Tutorial.transform.GetChild(0).transform.position = Vector3.Lerp(Tutorial.transform.GetChild(0).transform.position,
				Tutorial.transform.GetChild(TutorialIndex + 1).transform.position, 0.1f);

			if(TutorialChangeTimer > 0)
				TutorialChangeTimer -= Time.deltaTime;
		}
	}
}
