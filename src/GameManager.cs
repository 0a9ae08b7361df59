/*
 * Holds the game's shared state (score, best score, lives, bombs, fever, gold, pets and items)
 * behind one static instance, and finds scene components such as the UI, player and enemy manager
 * on first use. The constructor loads menu state, gold and the saved inventory. Start then runs
 * Initialize, which resets a round. Each pet or item change rewrites the whole inventory to one
 * binary save file through SaveInventory, and ReadFromBinaryFile reads it back through a binder
 * that limits which types may be created. Best score, bombs and gold are stored separately in
 * PlayerPrefs.
 */
#pragma warning disable CS0108
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SA.Common.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	
	/// <summary>
	/// Cached scene components, filled by the properties below. Unity's overloaded null check also
	/// treats a destroyed component as null, so the next read searches the scene again.
	/// </summary>
	private GameUI _GameUI;
	private Player _Player;
	private EnemyManager _EnemyManager;

	[HideInInspector] public int BestScore;
	[HideInInspector] public int Score;
	[HideInInspector] public int Bombs;

	/// <summary>
	/// Life is capped at 3 by AddLife and reset to 3 by Initialize.
	/// </summary>
	[HideInInspector] public int Life = 3;
	[HideInInspector] public GameMode GameMode;

	[HideInInspector] public List<RankingData> RankingList;
	[HideInInspector] public List<ItemData> Inventory;
	[HideInInspector] public List<PetData> Pets;

	[HideInInspector] public int Gems;
	[HideInInspector] public int Gold;
	/// <summary>
	/// Fever runs from 0 to 100. Reaching 100 sets Player.Fever, and after that AddFever ignores
	/// calls until Initialize sets both back.
	/// </summary>
	[HideInInspector] public int Fever;

	/// <summary>
	/// Initialize uses Stage to choose the background: 0 picks from PumpkinVillageBG, and any other
	/// value picks from StageBG.
	/// </summary>
	[HideInInspector] public int Stage;
	[HideInInspector] public int CurrentStage;

	/// <summary>
	/// The static initializer builds the single instance the first time the class is used; Instance
	/// returns it.
	/// </summary>
	private static GameManager instance = new GameManager();

	//
	// Singleton.
	//
	private GameManager()
	{
		RankingList = new List<RankingData>();
		Inventory   = new List<ItemData>();
		Pets        = new List<PetData>();

		// Initialize_First reads GameUI and Player through the lazy properties, so those
		// components must already be findable in the scene at this point.
		Initialize_First();
		GameMode = GameMode.MainMenu;
		Gold  = PlayerPrefs.GetInt("P_Gold", 0);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ShopManager.Prepare();

		Stage = 0;
		CurrentStage = 0;
	}

	public static GameManager Instance
	{
		get
		{
			return instance;
		}
	}

	public GameUI GameUI
	{
		get
		{
			if(_GameUI == null)
			{
				_GameUI = GameObject.FindObjectOfType<GameUI>();
			}

			return _GameUI;
		}
	}

	public Player Player
	{
		get
		{
			if(_Player == null)
			{
				_Player = GameObject.FindObjectOfType<Player>();
			}

			return _Player;
		}
	}

	public EnemyManager EnemyManager
	{
		get
		{
			if(_EnemyManager == null)
			{
				_EnemyManager = GameObject.FindObjectOfType<EnemyManager>();
			}

			return _EnemyManager;
		}
	}

	/// <summary>
	/// For example, with Fever 95, AddFever(10) makes it 105, which is clamped to 100 and turns
	/// Player.Fever on. Later calls return before the bar is updated.
	/// </summary>
	public void AddFever(int i = 1)
	{
		if(Player.Fever)
			return;

		Fever += i;

		if(Fever >= 100)
		{
			Fever = 100;
			Player.Fever = true;
		}

		GameUI.UpdateFeverBar(Fever);
	}

	/// <summary>
	/// Returns false without changing anything when Life is already 3 or more.
	/// </summary>
	public bool AddLife()
	{
		if(Life < 3)
		{
			Life++;
			GameUI.UpdateHeart(Life);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Serializes the whole object graph to one fixed file under persistentDataPath. By default
	/// FileMode.Create truncates any earlier save.
	/// </summary>
	public static void WriteToBinaryFile<T>(T objectToWrite, bool Append = false)
	{
		string path = Application.persistentDataPath + "/HPInventory.sav2";

		using (Stream stream = File.Open(path, Append ? FileMode.Append : FileMode.Create))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();

			binaryFormatter.Serialize(stream, objectToWrite);

			stream.Close();
		}
	}

	/// <summary>
	/// Returns default(T) when no save file exists, which for SaveData is null; ReadInventory
	/// treats that as an empty inventory. An exception from the binder passes up to the caller.
	/// </summary>
	public static T ReadFromBinaryFile<T>()
	{
		string path = Application.persistentDataPath + "/HPInventory.sav2";

		if (!File.Exists(path)) {  return default(T); }

		using (Stream stream = File.Open(path, FileMode.Open))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new SaveDataBinder();
			return (T)binaryFormatter.Deserialize(stream);
		}
	}

	/// <summary>
	/// Resolves each type name found in the stream and throws SerializationException for unknown or
	/// disallowed types, which stops the whole deserialization.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);

			if(type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in save file: " + typeName);
			}

			return type;
		}

		/// <summary>
		/// Checks types recursively. Arrays are judged by their element type; primitives, enums and
		/// string pass; the only generic allowed is List&lt;&gt; with allowed arguments; every
		/// other type must come from SaveData's assembly. For example, List&lt;PetData&gt; passes
		/// if PetData is in that assembly, while Dictionary&lt;int,int&gt; fails because it is a
		/// generic other than List&lt;&gt;.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if(type.IsArray) { return IsAllowed(type.GetElementType()); }
			if(type.IsPrimitive || type.IsEnum || type == typeof(string)) { return true; }

			if(type.IsGenericType)
			{
				if(type.GetGenericTypeDefinition() != typeof(List<>)) { return false; }

				foreach(Type argument in type.GetGenericArguments())
				{
					if(!IsAllowed(argument)) { return false; }
				}

				return true;
			}

			return type.Assembly == typeof(SaveData).Assembly;
		}
	}

	/// <summary>
	/// EncryptFile and DecryptFile turn this constant into ASCII bytes and use it as both the DES
	/// key and the IV.
	/// </summary>
	private const string EncryptionKey = "KEY_HERE";
	private static byte[] SaveDataBytes;
       
	/// <summary>
	/// Reads the input file into memory and writes it through a DES-encrypting CryptoStream into
	/// the output file, which is created or truncated.
	/// </summary>
	private static void EncryptFile(string sInputFilename, string sOutputFilename)
	{
		FileStream fsInput  = new FileStream(sInputFilename, FileMode.Open,   FileAccess.Read);
		FileStream fsEncrypted = new FileStream(sOutputFilename, FileMode.Create,   FileAccess.Write);
		System.Security.Cryptography.DESCryptoServiceProvider DES = new System.Security.Cryptography.DESCryptoServiceProvider();
		DES.Key   = System.Text.ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
		DES.IV    = System.Text.ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
		System.Security.Cryptography.ICryptoTransform desencrypt = DES.CreateEncryptor();
		System.Security.Cryptography.CryptoStream cryptostream = new System.Security.Cryptography.CryptoStream(fsEncrypted, desencrypt, System.Security.Cryptography.CryptoStreamMode.Write);
		byte[] bytearrayinput = new byte[fsInput.Length - 1];
		fsInput.Read(bytearrayinput, 0, bytearrayinput.Length);
		cryptostream.Write(bytearrayinput, 0, bytearrayinput.Length);
		fsInput.Close();
		fsEncrypted.Close();
	}

	/// <summary>
	/// Decrypts the input through a DES CryptoStream, reads the result as text and writes that text
	/// to the output path.
	/// </summary>
	private static void DecryptFile(string sInputFilename, string sOutputFilename)
	{
		System.Security.Cryptography.DESCryptoServiceProvider DES = new System.Security.Cryptography.DESCryptoServiceProvider();
		DES.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
		DES.IV  = System.Text.ASCIIEncoding.ASCII.GetBytes(EncryptionKey);

		FileStream fsread = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
		System.Security.Cryptography.ICryptoTransform desdecrypt = DES.CreateDecryptor();
		System.Security.Cryptography.CryptoStream cryptostreamDecr = new System.Security.Cryptography.CryptoStream(fsread, desdecrypt,  System.Security.Cryptography.CryptoStreamMode.Read);
		StreamWriter fsDecrypted = new StreamWriter(sOutputFilename);
		fsDecrypted.Write(new StreamReader(cryptostreamDecr).ReadToEnd());
		fsDecrypted.Flush();
		fsDecrypted.Close();

		fsread.Close();
	}

	/// <summary>
	/// Copies the current pet and item entries into a new SaveData and overwrites the save file.
	/// Each add or remove method below calls this, so the file follows the in-memory lists after
	/// every change.
	/// </summary>
	public void SaveInventory()
	{
		SaveData saveData = new SaveData();

		for(int i = 0; i < Pets.Count; i++)
		{
			saveData.PetData.Add(Pets[i]);
		}

		for(int i = 0; i < Inventory.Count; i++)
		{
			saveData.ItemData.Add(Inventory[i]);
		}

		WriteToBinaryFile<SaveData>(saveData);
	}

	/// <summary>
	/// Clears both lists before filling them, so repeated calls never duplicate entries. When no
	/// save exists, both lists end up empty.
	/// </summary>
	public void ReadInventory()
	{
		SaveData saveData = ReadFromBinaryFile<SaveData>();

		if(Pets == null) { Pets = new List<PetData>(); }
		Pets.Clear();
		
		if(Inventory == null) { Inventory = new List<ItemData>();}
		Inventory.Clear();
		
		if(saveData != null)
		{
			for(int i = 0; i < saveData.PetData.Count; i++) 
			{
				Pets.Add(saveData.PetData[i]);
			}
			
			for(int i = 0; i < saveData.ItemData.Count; i++) 
			{
				Inventory.Add(saveData.ItemData[i]);
			}
		}
	}

	/// <summary>
	/// Initialize sets GameMode to Playing, so the reassignment afterwards leaves the game on the
	/// main menu after setup.
	/// </summary>
	void Start()
	{
		Initialize();
		GameMode = GameMode.MainMenu;
	}

	/// <summary>
	/// Builds a leaderboard of four computer entries plus the player's best score, sorted by score
	/// from high to low. Names come from a Korean or default list of ten, depending on
	/// Localization.language.
	/// </summary>
	public List<RankingData> RankingData()
	{
		RankingList.Clear();

		List<string> Names = new List<string>();
		Names.Add("James"); 
		Names.Add("David"); 
		Names.Add("Christopher"); 
		Names.Add("George"); 
		Names.Add("Ronald"); 
		Names.Add("John"); 
		Names.Add("Richard"); 
		Names.Add("Daniel"); 
		Names.Add("Kenneth"); 
		Names.Add("Anthony"); 

		List<string> NamesKo = new List<string>();
		NamesKo.Add("정훈");
		NamesKo.Add("미경");
		NamesKo.Add("성호");
		NamesKo.Add("은주");
		NamesKo.Add("정호");
		NamesKo.Add("미영");
		NamesKo.Add("성진");
		NamesKo.Add("은영");
		NamesKo.Add("성훈");
		NamesKo.Add("경희");

		for(int i = 0; i < 4; i++)
		{
			// The int Range excludes its upper bound, so index is always valid. Removing the
			// chosen name keeps the four names distinct.
			int index = UnityEngine.Random.Range(0, Localization.language == "Korean" ? NamesKo.Count : Names.Count);
			string sName = Localization.language == "Korean" ? NamesKo[index] : Names[index];

			if(Localization.language == "Korean")
			{
				NamesKo.RemoveAt(index);
			}
			else
			{
				Names.RemoveAt(index);
			}

			// The float Range is cast to int, giving computer scores from 0 to 100.
			RankingData data = new RankingData{ Name = sName, Score = (int)UnityEngine.Random.Range(0f, 100f), Player = false	};
			RankingList.Add(data);
		}

		// Uses the Google Play player name when connected, otherwise the localized Label_Me text.
		// Player = true marks the player's row.
		RankingData data0 = new RankingData{ Name = SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected ? SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name : Localization.Get("Label_Me"), Score = BestScore,	Player = true	}; 
		RankingList.Add(data0);

		// Bubble sort by descending score. For example, [40, 90, 70]: at n=0, 40<90 swaps to [90,
		// 40, 70]; at n=1, 40<70 swaps to [90, 70, 40]. Equal scores never swap, so on a tie the
		// player, added last, stays below the computer entry.
		for(int i = 0; i < RankingList.Count; i++)
		{
			for(int n = 0; n < RankingList.Count - 1; n++)
			{
				if(RankingList[n].Score < RankingList[n+1].Score)
				{
					RankingData pRankingData      = RankingList[n];
					RankingList[n]                = RankingList[n+1];
					RankingList[n+1]              = pRankingData;
				}
			}
		}

		return RankingList;
	}

	public bool PetExists(int ID)
	{
		for(int i = 0; i < Pets.Count; i++)
		{
			if(Pets[i].ID == ID) 
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Appends a new entry with Pcs 1 when the ID is absent; otherwise it calls Add on the first
	/// match. It then saves.
	/// </summary>
	public void AddPet(int ID)
	{
		bool bFound = false;
		int index = 0;

		for(int i = 0; i < Pets.Count; i++)
		{
			if(Pets[i].ID == ID) 
			{
				index = i;
				bFound = true;
				break;
			}
		}

		if(!bFound)
		{
			PetData pData = new PetData();
			pData.ID = ID;
			pData.Pcs = 1;

			Pets.Add(pData);
		}
		else
		{
			Pets[index].Add();
		}

		SaveInventory();
	}

	/// <summary>
	/// The random ID ranges from 0 to ResourceBank.Instance.Pets.Length minus 1.
	/// </summary>
	public int AddRandomPet()
	{
		int rand = UnityEngine.Random.Range(0, ResourceBank.Instance.Pets.Length);

		AddPet(rand);

		return rand;
	}

	/// <summary>
	/// With All, the whole entry is dropped. Otherwise the entry is removed when its Remove returns
	/// false. A missing ID is only logged, but the inventory is still saved.
	/// </summary>
	public void RemovePet(int ID, bool All = false)
	{
		bool bFound = false;
		int index = 0;

		for(int i = 0; i < Pets.Count; i++)
		{
			if(Pets[i].ID == ID) 
			{
				index = i;
				bFound = true;
				break;
			}
		}

		if(!bFound)
		{
			Debug.Log("Pet Not Found");
		}
		else
		{
			if(All)
			{
				Pets.RemoveAt(index);
			}
			else
			{
				if(!Pets[index].Remove())
				{
					Pets.RemoveAt(index);
				}
			}
		}

		SaveInventory();
	}

	/// <summary>
	/// The entry is removed when ItemData.Remove returns false. A missing ID is logged and the
	/// inventory is still saved.
	/// </summary>
	public void RemoveItem(int ID)
	{
		bool bFound = false;
		int index = 0;

		for(int i = 0; i < Inventory.Count; i++)
		{
			if(Inventory[i].ID == ID) 
			{
				index = i;
				bFound = true;
				break;
			}
		}
		
		if(!bFound)
		{
			Debug.Log("Item Not Found");
		}
		else
		{
			if(!Inventory[index].Remove())
			{
				Inventory.RemoveAt(index);
			}
		}

		SaveInventory();
	}

	public bool ItemExists(int ID)
	{
		for(int i = 0; i < Inventory.Count; i++)
		{
			if(Inventory[i].ID == ID) { return true; }
		}

		return false;
	}

	/// <summary>
	/// Returns the count of the first entry with this ID, or 0 when there is none.
	/// </summary>
	public int ItemPCS(int ID)
	{
		if(!ItemExists(ID)) { return 0; }

		for(int i = 0; i < Inventory.Count; i++)
		{
			if(Inventory[i].ID == ID) { return Inventory[i].Pcs; }
		}

		return 0;
	}

	/// <summary>
	/// Adds PCS to the first entry with this ID, or appends a new entry holding PCS pieces. It then
	/// saves.
	/// </summary>
	public void AddItem(int ID, int PCS = 1)
	{
		bool bFound = false;
		int index = 0;

		for(int i = 0; i < Inventory.Count; i++)
		{
			if(Inventory[i].ID == ID) 
			{
				index = i;
				bFound = true;
				break;
			}
		}

		if(!bFound)
		{
			ItemData data = new ItemData();
			data.ID = ID;
			data.Pcs = PCS;

			Inventory.Add(data);
		}
		else
		{
			Inventory[index].Pcs += PCS;
		}

		SaveInventory();
	}

	/// <summary>
	/// Sets menu state and hides the main game UI unless tutorial mode is on. It loads best score
	/// and bombs from PlayerPrefs, which default to 0 and 10, then reloads the inventory.
	/// </summary>
	public void Initialize_First()
	{
		GameMode = GameMode.MainMenu;

		//Initialize
		if(!GameUI.TutorialMode)
			GameUI.ShowMainGameUI(false);

		Player.AnimStatus = AnimationStatus.Idle;
		Player.index      = -1;

		BestScore = PlayerPrefs.GetInt("P_BestScore", 0);
		Bombs = PlayerPrefs.GetInt("P_Bombs", 10);

		ReadInventory();
	}

	/// <summary>
	/// Resets a round: it reloads the inventory, shows the game UI, sets Playing, resets life,
	/// score, barriers, background, shield and fever, and refreshes the UI.
	/// </summary>
	public void Initialize()
	{
		ReadInventory();

		//Initialize
		GameUI.ShowMainGameUI(true);

		GameMode          = GameMode.Playing;
		Player.AnimStatus = AnimationStatus.Idle;
		Player.index      = 1;

		// Destroys the old pet object before creating a new one, so only one pet object exists
		// after each reset.
		if(Player.PetObj != null)
		{
			Destroy(Player.PetObj);
			Player.PetObj = null;
		}

		if(Player.Pet != null)
		{
			Player.PetObj = Instantiate(Player.Pet);
		}

		Life = 3;
		Score = 0;

		BestScore = PlayerPrefs.GetInt("P_BestScore", 0);
		Bombs     = PlayerPrefs.GetInt("P_Bombs", 10);
		
		GameUI.UpdateScore(Score);
		GameUI.UpdateBestScore(BestScore);

		EnemyManager.Initialize();

		var scripts = GameObject.FindObjectsOfType<Barrier>();
		foreach(Barrier script in scripts)
		{
			// Each barrier returns to its IntialHealth and its first state sprite.
			script.Health = script.IntialHealth;
			script.GetComponent<SpriteRenderer>().sprite = script.States[0];
		}

		if(Stage == 0)
		{
			GameObject o = GameObject.Find("MainGameBG");
			o.GetComponent<SpriteRenderer> ().sprite = ResourceBank.Instance.PumpkinVillageBG[UnityEngine.Random.Range(0, ResourceBank.Instance.PumpkinVillageBG.Length)];
		}
		else
		{
			GameObject o = GameObject.Find("MainGameBG");
			o.GetComponent<SpriteRenderer> ().sprite = ResourceBank.Instance.StageBG[UnityEngine.Random.Range(0, ResourceBank.Instance.StageBG.Length)];	
		}

		GameObject.Find ("MainGameBG").transform.GetChild (0).transform.localPosition = new Vector3(0,-28,0);

		GameUI.UpdateHeart(Life);
		GameUI.UpdateBombs();
		GameUI.UpdateItemPCS();

		Player.Shield = false;
		Fever         = 0;
		Player.Fever  = false;
		GameUI.UpdateFeverBar(Fever);
	}

	public void TerminateGame()
	{
		EnemyManager.Terminate();
	}

	/// <summary>
	/// AdminMode ignores all damage. While the shield is up, hits lower ShieldHealth and the last
	/// one turns the shield off. Otherwise a hit costs Damage only when LifeLossTimer is 2.5 or
	/// less, and the hit sets it to 3.0, blocking more hits until something lowers it again.
	/// </summary>
	public void LifeLoss(int Damage = 1)
	{
		if(Player.AdminMode)
			return;
		
		
		if(Life > 0)
		{
		    if(!Player.Shield)
			{
				if(Player.LifeLossTimer <= 2.5f)
				{
					Life -= Damage;
				
					//Animator
					Player.AnimStatus = AnimationStatus.Hit;
					AudioSource.PlayClipAtPoint(ResourceBank.Instance.pHit, Camera.main.transform.position);
					GameUI.UpdateHeart(Life);
					
					Player.LifeLossTimer = 3.0f;
					Player.ShakeTimer    = 0.5f;

					Instantiate(ResourceBank.Instance.PHitParticle, Player.transform.position + Vector3.up * 2, Quaternion.Euler(0, 0, 0));
				}
			}
			else
			{
				if(Player.ShieldHealth > 1)
				{
					Player.ShieldHealth--;
				}
				else
				{
					Player.Shield = false;
				}
			}
		}
		// This check runs outside the Life > 0 branch. Life 1 with Damage 1 ends the game in the
		// same call, and every call made while Life is 0 or less repeats the lose sound and
		// ShowGameOver.
		if(Life <= 0)
		{
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.UILose, Camera.main.transform.position);

			Player.ShakeTimer = 0.0f;
			GameMode          = GameMode.GameOver;
			Player.AnimStatus = AnimationStatus.Die;
			GameUI.ShowGameOver();
		}
	}

	/// <summary>
	/// PauseGame and ResumeGame only set GameMode. Resume sets Playing whatever the previous mode
	/// was.
	/// </summary>
	public void PauseGame()
	{
		GameMode = GameMode.Paused;
	}

	public void ResumeGame()
	{
		GameMode = GameMode.Playing;
	}

	/// <summary>
	/// The same amount goes to both Score and Gold. Gold is written to PlayerPrefs on every call;
	/// the best score is written only when it is beaten.
	/// </summary>
	public void AddScore(int _Score)
	{
		Score += _Score;
		Gold  += _Score;

		PlayerPrefs.SetInt("P_Gold", Gold);
		
		GameUI.UpdateScore(Score);
		
		if(BestScore < Score)
		{
			BestScore = Score;
			GameUI.UpdateBestScore(BestScore);

			PlayerPrefs.SetInt("P_BestScore", BestScore);
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}
}
