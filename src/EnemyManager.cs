/*
 * Runs a timed four-lane enemy round. Initialize first calls Terminate to clear the previous
 * round, then resets the timers. Each frame, Update waits out a hold delay and counts down the
 * play clock. It drives every enemy in EnemyList, spawns items, bombs, bats and enemy groups, and
 * animates the bowling carriers that lower enemies into lanes. Difficulty and the enemy cap come
 * from how much of the initial play time has passed. When the clock is out and no enemies remain,
 * a short fireworks ending runs before the game is set to GameOver. ItemData, SaveData and PetData
 * are serializable counters for saved items.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour {

	/// <summary>
	/// Start fills entries 0 to 3 from the first four children, and each lane's end marker is that
	/// child's first child; children 5 to 9 are the bowling carriers used by Update.
	/// </summary>
	private Transform[] Lane_Start;
	private Transform[] Lane_End;

	[HideInInspector]
	public List<GameObject> EnemyList;

	[HideInInspector]
	public List<GameObject> DestructionList;

	public GameObject[] Enemies;
	public GameObject[] Bombkin;
	public GameObject[] FireWorks;

	public GameObject Bat;
	public GameObject EndBomb;

	public AudioSource BGM;
	public AudioSource BGS;

	[HideInInspector]
	public float PlayTime;
	/// <summary>
	/// Initialize sets this to 2, and Update plays the win sound only while it still equals exactly
	/// 2, which is the first ending frame before any deltaTime is subtracted.
	/// </summary>
	private float EndingTimer = 1;

	private float SpawnTimer;
	private float BowlingSpawnTimer;

	private float BatSpawnTimer;

	private int Difficulty;
	private int PlayCount;

	/// <summary>
	/// Play time at Initialize, truncated to whole seconds; the difficulty bands in Update are
	/// measured back from it.
	/// </summary>
	private int InitialPlayTime;
	/// <summary>
	/// Update recomputes this every frame from the difficulty band and the fever flag; SpawnEnemies
	/// is called only while EnemyList is below it.
	/// </summary>
	private int MaxEnemiesAtTheTime;	// 한 번에 최대 생성 개수
	private int MaxEnemySpawnLeft;		// 총 생성 가능한 개수

	private GameUI GameUI;

	/// <summary>
	/// Latch so that only one bomb item appears during a whole second that is a multiple of 60; it
	/// resets on any frame outside such a second.
	/// </summary>
	private bool BombSpawned;

	/// <summary>
	/// True keeps the main carrier (child 5) raised at y 40; SpawnBowlingEnemies sets it false so
	/// Update lowers the carrier and hands its enemies over.
	/// </summary>
	private bool BowlingLegDown = true;
	/// <summary>
	/// Per-lane version of BowlingLegDown for the carriers at children 6 to 9, one per lane.
	/// </summary>
	private bool[] BowlingLegsDown;

	[HideInInspector]
	public float FrozenTimer;
	/// <summary>
	/// Pre-round delay (3 s from Initialize); while it is positive, Update returns early, so the
	/// clock, items and enemy updates all wait.
	/// </summary>
	public float HoldTimer;
	private float ItemSpawnTimer = 20;

	void Start () {
		Lane_Start = new Transform[transform.childCount];
		Lane_End = new Transform[transform.childCount];

		EnemyList = new List<GameObject>();
		DestructionList = new List<GameObject>();

		SpawnTimer = 3;

		for (int i=0; i<4; i++)
		{
			Lane_Start[i] = transform.GetChild(i);
			Lane_End[i] = transform.GetChild(i).GetChild(0);
		}

		GameUI = FindObjectOfType<GameUI>();

		// All four lane carriers start raised, so the SpawnBowlingEnemies1 and 2 checks can load
		// them.
		BowlingLegsDown = new bool[4];
		BowlingLegsDown[0] = true;
		BowlingLegsDown[1] = true;
		BowlingLegsDown[2] = true;
		BowlingLegsDown[3] = true;

		GooglePlayConnectionManager.Prepare();
	}

	/// <summary>
	/// Stage 3 gives 60+30=90; stage 7 gives 130, which is capped to 120. It also reloads PlayCount
	/// from PlayerPrefs as a side effect.
	/// </summary>
	public float ReturnPlayTime()
	{
		PlayCount = PlayerPrefs.GetInt("PlayCount",0);

		int value = 60+(GameManager.Instance.CurrentStage*10);

		return value > 120 ? 120 : value;
	}
	/// <summary>
	/// Destroys the listed enemies and also every EnemyBlock and Items object in the scene. It
	/// stops this object's AudioSource, which is the fever loop that Update starts, and clears the
	/// ticking clip.
	/// </summary>
	public void Terminate()
	{
		foreach(GameObject o in EnemyList)
			Destroy(o);
		EnemyList.Clear();
		DestructionList.Clear();

		foreach(EnemyBlock o in FindObjectsOfType<EnemyBlock>())
			Destroy(o.gameObject);
		foreach(Items o in FindObjectsOfType<Items>())
			Destroy(o.gameObject);

		GetComponent<AudioSource>().Stop();
		BGS.clip = null;
	}

	public void Initialize()
	{	
		Terminate();

		SpawnTimer = 3;
		BowlingSpawnTimer = 0;

		Difficulty = 0;
		PlayCount = PlayerPrefs.GetInt("PlayCount",0);
		// PlayTime must be set before InitialPlayTime, which copies it.
		PlayTime = ReturnPlayTime();
		InitialPlayTime = (int)PlayTime;

		// Must be 2 to match the win-sound check in Update.
		EndingTimer = 2;

		BowlingLegDown = true;
		if(BowlingLegsDown == null)
			BowlingLegsDown = new bool[4];
		BowlingLegsDown[0] = true;
		BowlingLegsDown[1] = true;
		BowlingLegsDown[2] = true;
		BowlingLegsDown[3] = true;

		BombSpawned = false;

		FrozenTimer = 0;

		BatSpawnTimer = 2;

		AudioSource.PlayClipAtPoint(ResourceBank.Instance.Alert_StartCount, Camera.main.transform.position);

		HoldTimer = 3;

		// Initialize can run before Start has looked up GameUI.
		if(GameUI == null)
			GameUI = FindObjectOfType<GameUI>();
		if(GameUI.TutorialMode == false)
			GameUI.ResetCountDown();
	}

	/// <summary>
	/// Returns false if a freeze is already running. Otherwise it freezes spawning for 5 s and
	/// attaches a freeze effect to each enemy listed at this moment; enemies that come in later get
	/// none.
	/// </summary>
	public bool Freeze()
	{
		if(FrozenTimer > 0)
			return false;

		FrozenTimer = 5;
		Instantiate(ResourceBank.Instance.FrozenParticle, transform.position, Quaternion.Euler(0,0,0));

		AudioSource.PlayClipAtPoint(ResourceBank.Instance.pFreeze, Camera.main.transform.position);

		for(int i=0; i<EnemyList.Count; i++)
		{
			GameObject go = Instantiate(ResourceBank.Instance.FreezeObject, EnemyList[i].transform.position, Quaternion.Euler(0,0,0));
			EnemyList[i].GetComponent<Enemy>().CurrentEffectObject = go;
		}

		return true;
	}

	void Update () {

		// Editor-only debug keys. Outside play or while paused, 1 and 2 set the stored PlayCount
		// to 0 or 9 and skip the rest of the frame.
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			if(Time.timeScale == 0 || GameManager.Instance.GameMode != GameMode.Playing)
			{
				if(Input.GetKeyDown(KeyCode.Alpha1))
				{
					PlayerPrefs.SetInt("PlayCount",0);
					PlayCount = PlayerPrefs.GetInt("PlayCount",0);
				}
				if(Input.GetKeyDown(KeyCode.Alpha2))
				{
					PlayerPrefs.SetInt("PlayCount",9);
					PlayCount = PlayerPrefs.GetInt("PlayCount",0);
				}

				return;
			}

			if(Input.GetKeyDown(KeyCode.K))
				GameManager.Instance.LifeLoss(1);

			if(GameManager.Instance.Player.AdminMode)
			{
				if(Input.GetKeyDown(KeyCode.Alpha9))
					PlayTime = 30;
			}

		}

		// Tutorial steps 3 to 6: once the lanes are empty and the tutorial timer has run out, drop
		// a bowling wave and advance. This runs even during HoldTimer.
		if(GameUI.TutorialMode == true && 3 <= GameUI.TutorialIndex && GameUI.TutorialIndex <= 6)
		{
			if(EnemyList.Count == 0 && GameUI.TutorialChangeTimer <= 0)
			{	
				SpawnBowlingEnemies();
				GameUI.NextTutorial();
			}
		}

		if(HoldTimer > 0)
		{
			HoldTimer -= Time.deltaTime;
			return;
		}

		if(PlayTime > 0)
		{
			// In tutorial mode, the clock only runs at step 9.
			if(GameUI.TutorialMode == false || GameUI.TutorialIndex == 9)
				PlayTime -= Time.deltaTime;
		}
		else
		{
			if(GameManager.Instance.GameMode == GameMode.Playing && EnemyList.Count == 0 )
			{
				if( EndingTimer > 0  )
				{
					if(EndingTimer == 2)
						AudioSource.PlayClipAtPoint(ResourceBank.Instance.UIWin, Camera.main.transform.position);

					EndingTimer -= Time.deltaTime;

					// Random.Range(0,100) > 50 is true for 51 to 99, so a firework appears on
					// about 49% of ending frames.
					if(Random.Range(0,100)>50)
						Instantiate(FireWorks[Random.Range(0,FireWorks.Length)], new Vector3(Random.Range(-5f,5f),Random.Range(-5f,5f),0), Quaternion.Euler(0,0,0));
				}
				else
				{
					GameManager.Instance.GameMode = GameMode.GameOver;
					GameManager.Instance.GameUI.ShowGameClear();
				}
			}
		}

		// 아이템 소환
		if(GameUI.TutorialMode == false)
		{
			if(ItemSpawnTimer>0)
			{
				ItemSpawnTimer -= Time.deltaTime;
			}
			else
			{
				
				// Picks one of the first four Items prefabs and a random lane. The interval is 5 s
				// in the last 15 s and 20 s otherwise.
				int r = Random.Range(0,4);
				GameObject o = Instantiate(ResourceBank.Instance.Items[r]);


				int lane_n = Random.Range(0,4);
				o.transform.position = Lane_Start[lane_n].position;
				
				o.GetComponent<Items>().StartLane = Lane_Start[lane_n];
				o.GetComponent<Items>().EndLane = Lane_End[lane_n];
				
				if(PlayTime < 15)
					ItemSpawnTimer = 5;
				else
					ItemSpawnTimer = 20;
			}
		}

		GameUI.UpdateTimer(PlayTime);

		if(GameManager.Instance.GameMode != GameMode.Playing && GameManager.Instance.GameMode != GameMode.Tutorial)
			return;

		// Move and destroy enemy
		for(int i=0;i<EnemyList.Count;i++)
		{
			if(EnemyList[i] == null)
				DestructionList.Add(EnemyList[i]);
			else
			{
				EnemyList[i].GetComponent<Enemy>().ManualUpdate();
				// The sorting order is rewritten every frame, so it follows list order after
				// removals.
				EnemyList[i].GetComponent<Enemy>().Renderer.sortingOrder = -1 - i;
			}
		}

		// bowling alley spawn animation
		if(BowlingLegDown)
		{
			// Moves the carrier 10% of the remaining distance per frame until it is within 0.1 of
			// the target height.
			if(Mathf.Abs(40 - transform.GetChild(5).transform.position.y) > 0.1f)
				transform.GetChild(5).transform.position = Vector3.Lerp(transform.GetChild(5).transform.position, new Vector3(0,40,0), 0.1f);
		}
		else
		{
			if(Mathf.Abs(transform.GetChild(5).transform.position.y - 15) > 0.1f)
				transform.GetChild(5).transform.position = Vector3.Lerp(transform.GetChild(5).transform.position, new Vector3(0,15,0), 0.1f);
			else
			{
				// The carrier's first four children are the spawn points, and extra children are
				// enemies. Reparenting the child at index 4 removes it from the carrier, so the
				// next enemy moves to index 4 and n sends them to lanes 0, 1, 2, 3 in sibling
				// order.
				int n = 0;
				while(transform.GetChild(5).childCount > 4)
				{
					GameObject o = transform.GetChild(5).GetChild(4).gameObject;
					EnemyList.Add(o);

					o.transform.parent = Lane_Start[n];
					o.GetComponent<Enemy>().Initialized = true;

					n++;
				}

				BowlingLegDown = true;
			}
		}

		// bowling alley spawn animation
		for(int i=0; i<4; i++)
		{
			// Child l carries lane i. Its child 0 is the spawn point and child 1, if present, is
			// the enemy to hand over once it has lowered to y 10.
			int l = 6 + i;

			if(BowlingLegsDown[i])
			{
				if(Mathf.Abs(40 - transform.GetChild(l).transform.position.y) > 0.1f)
					transform.GetChild(l).transform.position = Vector3.Lerp(transform.GetChild(l).transform.position, new Vector3(transform.GetChild(l).transform.position.x,40,0), 0.1f);
			}
			else
			{
				if(Mathf.Abs(transform.GetChild(l).transform.position.y - 10) > 0.1f)
					transform.GetChild(l).transform.position = Vector3.Lerp(transform.GetChild(l).transform.position, new Vector3(transform.GetChild(l).transform.position.x,10,0), 0.1f);
				else
				{
					if(transform.GetChild(l).childCount > 1)
					{
						GameObject o = transform.GetChild(l).GetChild(1).gameObject;
						EnemyList.Add(o);

						o.transform.parent = Lane_Start[i];
						o.GetComponent<Enemy>().Initialized = true;
					}


					BowlingLegsDown[i] = true;
				}
			}
		}

		// Remove enemy on list
		if(DestructionList.Count > 0)
		{
			foreach(GameObject o2 in DestructionList)
				EnemyList.Remove(o2);
			DestructionList.Clear();
		}

		// Freeze stops only the logic below; the ManualUpdate loop and the carrier animation above
		// still run.
		if(FrozenTimer > 0 )
		{	
			FrozenTimer -= Time.deltaTime;
			return;
		}

		// 난이도가 튜토리얼일 경우는 패스
		if(GameUI.TutorialMode == false)
		{
			// Between 16 and 15 s left, the music goes to double pitch, the fever loop starts and
			// fever is set to 100. Below 15 s nothing here changes, so the pitch stays at 2 until
			// the clock hits zero.
			if(PlayTime <= 16)
			{
				if(PlayTime <= 0)
					BGM.pitch = 1;
				else if(PlayTime > 15)
				{
					BGM.pitch = 2;

					GameManager.Instance.GameUI.ShowSecLabel();
					if(GetComponent<AudioSource>().isPlaying == false)
						GetComponent<AudioSource>().Play();
					GameManager.Instance.Fever = 100;
					GameManager.Instance.Player.Fever = true;

				}
			}
			else
			{
				BGM.pitch = 1;
			}


			// Example with InitialPlayTime 90: Difficulty is 0 while PlayTime is above 30, and 1
			// from 30 down to -30. Band 2 needs more than 120 s elapsed. Fever doubles each cap.
			if(PlayTime > InitialPlayTime - 60)
			{
				Difficulty = 0;
				if(GameManager.Instance.Player.Fever)
					MaxEnemiesAtTheTime = 8;
				else
					MaxEnemiesAtTheTime = 4;
				GameManager.Instance.GameUI.UpdateDifficulty(Difficulty);
			}
			if(PlayTime > InitialPlayTime - 120 && PlayTime <= InitialPlayTime - 60)
			{
				Difficulty = 1;
				if(GameManager.Instance.Player.Fever)
					MaxEnemiesAtTheTime = 12;
				else
					MaxEnemiesAtTheTime = 6;
				GameManager.Instance.GameUI.UpdateDifficulty(Difficulty);
			}
			if(PlayTime <= InitialPlayTime - 120)
			{
				Difficulty = 2;
				if(GameManager.Instance.Player.Fever)
					MaxEnemiesAtTheTime = 16;
				else
					MaxEnemiesAtTheTime = 8;
				GameManager.Instance.GameUI.UpdateDifficulty(Difficulty);
			}
			// Overrides the bands in the final 15 s: a 60 s round gives 1, 70 to 120 s gives 2,
			// and above 120 s gives 3. The cap is 20, and the UI is always told 2.
			if(PlayTime <= 15)
			{
				if(InitialPlayTime <= 60)
					Difficulty = 1;
				if(InitialPlayTime <= 120 && InitialPlayTime > 60)
					Difficulty = 2;
				if(InitialPlayTime > 120)
					Difficulty = 3;
		
				MaxEnemiesAtTheTime = 20;
				GameManager.Instance.GameUI.UpdateDifficulty(2);
			}

			// countdown sound
			if(PlayTime <= 30)
			{
				if(PlayTime > 15)
				{

					// Comparing the clip keeps Play from restarting the loop every frame.
					if(BGS.clip != ResourceBank.Instance.BGS_TickTock30)
					{
						BGS.clip = ResourceBank.Instance.BGS_TickTock30;
						BGS.Play();
					}
				}
				else
				{
					if(PlayTime > 0)
					{
						if(BGS.clip != ResourceBank.Instance.BGS_TickTock15)
						{
							BGS.clip = ResourceBank.Instance.BGS_TickTock15;
							BGS.Play();
						}
					}
					else
					{
						BGS.clip = null;
						BGS.Stop();
					}
				}
			}

			// True for PlayTime in [60,61), in [120,121) at the start of a 120 s round, and in
			// (0,1) because (int)0 % 60 is 0.
			if((int)PlayTime%60==0 && PlayTime > 0)
			{
				if(!BombSpawned)
				{
					GameObject o = Instantiate(ResourceBank.Instance.BombItem);
					int lane_n = Random.Range(0,4);
					
					o.transform.position = Lane_Start[lane_n].position;
					
					o.GetComponent<Items>().StartLane = Lane_Start[lane_n];
					o.GetComponent<Items>().EndLane = Lane_End[lane_n];	

					BombSpawned = true;
				}
			}
			else
			{
				BombSpawned = false;
			}


			// Spawn Enemy
			if(PlayTime > 0)
			{
				if(SpawnTimer > 0)
				{
					SpawnTimer -= Time.deltaTime;
				}
				else
				{
					// At the cap, SpawnTimer stays at or below zero, so a group spawns on the
					// first frame below the cap.
					if(EnemyList.Count < MaxEnemiesAtTheTime)
					{
						SpawnEnemies();
						SpawnTimer = 2;
					}
				}

				if(BowlingSpawnTimer>0)
				{
					BowlingSpawnTimer -= Time.deltaTime;

					if(PlayTime <= 30)
					{
						// In the last 30 s, (int)BowlingSpawnTimer is 2 for timer values 2 to 3,
						// which is 1 to 2 s after a main wave. SpawnBowlingEnemies2 runs every
						// frame in that window but fills only raised carriers.
						if((int)BowlingSpawnTimer == 2)
							SpawnBowlingEnemies2();
					}
				}
				else
				{
					// Main wave every 4 s; in the last 30 s, lanes 0 and 2 drop together with it.
					SpawnBowlingEnemies();
					
					if(PlayTime <= 30)
					{
						SpawnBowlingEnemies1();
					}

					BowlingSpawnTimer = 4;
				}



				// bat spawn
				if(BatSpawnTimer > 0)
				{
					BatSpawnTimer -= Time.deltaTime;
				}
				else
				{
					// Bat interval shrinks from 8 s at Difficulty 0 to 2 s at Difficulty 3.
					if(Difficulty == 0)
						BatSpawnTimer = 8;
					if(Difficulty == 1)
						BatSpawnTimer = 6;
					if(Difficulty == 2)
						BatSpawnTimer = 4;
					if(Difficulty == 3)
						BatSpawnTimer = 2;

					SpawnBats();
				}
			}
		}
	}

	/// <summary>
	/// Random lane and entry: r=0 pops up at the lane start (1 in 4), r=1 flies in from 20 units to
	/// either side at 2 to 5 height (1 in 4), and r=2 or 3 drops from 15 above (2 in 4).
	/// </summary>
	public void SpawnBats()
	{
		int n = Random.Range(0,4);
		GameObject go = null;

		int r = Random.Range(0,4);
		if(r == 0)	//front
		{
			go = Instantiate(Bat, Lane_Start[n].position + Vector3.up * 0.5f, Quaternion.Euler(0,0,0), Lane_Start[n]);
			go.GetComponent<Enemy>().Start_Popup = true;
			go.GetComponent<Enemy>().Initialized = true;
		}
		else if(r == 1) // in out
		{
			go = Instantiate(Bat,Lane_Start[n].position + Vector3.up * Random.Range(2f,5f) + (Random.Range(0,2)==0 ? Vector3.right : Vector3.left) * 20, Quaternion.Euler(0,0,0), Lane_Start[n]);
			go.GetComponent<Enemy>().Start_Flyin = true;
			go.GetComponent<Enemy>().Initialized = true;
		}
		else
		{
			go = Instantiate(Bat,Lane_Start[n].position + Vector3.up*15, Quaternion.Euler(0,0,0), Lane_Start[n]);
			go.GetComponent<Enemy>().Start_Dropping = true;
			go.GetComponent<Enemy>().Initialized = true;
		}

		go.GetComponent<Enemy>().LaneNumber = n;
		go.GetComponent<Enemy>().StartLane = Lane_Start[n];
		go.GetComponent<Enemy>().EndLane = Lane_End[n];

		EnemyList.Add(go);

		if(Difficulty > 1)
			go.GetComponent<Enemy>().Health = Difficulty<2?1:2;
	}

	/// <summary>
	/// Loads carriers 6 and 8 (lanes 0 and 2) if raised. Each enemy starts uninitialized as a child
	/// of the carrier and is not in EnemyList until Update hands it over; the lane flag goes false
	/// to trigger lowering.
	/// </summary>
	public void SpawnBowlingEnemies1()
	{
		GameObject go = null;

		for(int i=0; i<2; i++)
		{
			if(BowlingLegsDown[i*2])
			{
				go = Instantiate(Enemies[Random.Range(0,Enemies.Length)], transform.GetChild(6+i*2).GetChild(0).position, Quaternion.Euler(0,0,0));
				go.transform.localScale = Vector3.one * 0.3f;

				go.transform.parent = transform.GetChild(6+i*2);
				go.GetComponent<Enemy>().Start_Popup = false;
				go.GetComponent<Enemy>().Initialized = false;

				go.GetComponent<Enemy>().LaneNumber = 0+i*2;
				go.GetComponent<Enemy>().StartLane = Lane_Start[0+i*2];
				go.GetComponent<Enemy>().EndLane = Lane_End[0+i*2];

				if(Difficulty > 1)
					go.GetComponent<Enemy>().Health = Difficulty<2?1:2;
				
				BowlingLegsDown[0+i*2] = false;
			}
		}
	}

	/// <summary>
	/// Same as SpawnBowlingEnemies1 for carriers 7 and 9, which feed lanes 1 and 3.
	/// </summary>
	public void SpawnBowlingEnemies2()
	{
		GameObject go = null;

		for(int i=0; i<2; i++)
		{
			if(BowlingLegsDown[1+i*2])
			{
				go = Instantiate(Enemies[Random.Range(0,Enemies.Length)], transform.GetChild(7+i*2).GetChild(0).position, Quaternion.Euler(0,0,0));
				go.transform.localScale = Vector3.one * 0.3f;

				go.transform.parent = transform.GetChild(7+i*2);
				go.GetComponent<Enemy>().Start_Popup = false;
				go.GetComponent<Enemy>().Initialized = false;
				
				go.GetComponent<Enemy>().LaneNumber = i*2 + 1;
				go.GetComponent<Enemy>().StartLane = Lane_Start[i*2 + 1];
				go.GetComponent<Enemy>().EndLane = Lane_End[i*2 + 1];
				
				if(Difficulty > 1)
					go.GetComponent<Enemy>().Health = Difficulty<2?1:2;

				BowlingLegsDown[1+i*2] = false;
			}
		}
	}

	/// <summary>
	/// Places one enemy on each of the main carrier's four spawn points at 0.35 scale and sets the
	/// carrier to lower. It does not check whether the carrier already holds enemies.
	/// </summary>
	public void SpawnBowlingEnemies()
	{
		BowlingLegDown = false;
		GameObject go = null;

		for(int i=0; i<4; i++)
		{
				go = Instantiate(Enemies[Random.Range(0,Enemies.Length)], transform.GetChild(5).GetChild(i).position, Quaternion.Euler(0,0,0));
				go.transform.localScale = Vector3.one * 0.35f;

				go.transform.parent = transform.GetChild(5);
				go.GetComponent<Enemy>().Start_Popup = false;
				go.GetComponent<Enemy>().Initialized = false;
				
				go.GetComponent<Enemy>().LaneNumber = i;
				go.GetComponent<Enemy>().StartLane = Lane_Start[i];
				go.GetComponent<Enemy>().EndLane = Lane_End[i];
				
				if(Difficulty > 1)
					go.GetComponent<Enemy>().Health = Difficulty<2?1:2;
		}
	}

	public void SpawnEnemies()
	{
		int r = Random.Range(0,100);
		int r2 = Random.Range(0,100);
		// r2 from 0 to 20 (21 of 100 values) picks a Bombkin prefab; otherwise it picks a regular
		// enemy. The whole group shares this one prefab.
		GameObject obj = r2 > 20 ? Enemies[Random.Range(0,Enemies.Length)] : Bombkin[Random.Range(0,Bombkin.Length)];
		bool blink = r2 <= 20;
		
		// Set enemy number 
		int set = (int)Random.Range(1f,2f);

		if(Difficulty > 0)
			set = (int)Random.Range(2f,3f);
		else if(Difficulty == 3)
			set = (int)Random.Range(3f,4f);

		List<int> laneIndex = new List<int>();

		for(int i=0; i<set; i++)
		{
			int n = (int)Random.Range(0f,4f);
			int m = Random.Range(0,4);

			// Rerolls until the lane is unused, so each enemy in a group gets its own lane; this
			// needs set to be at most 4.
			while(laneIndex.Contains(n))
				n = (int)Random.Range(0,4f);
			laneIndex.Add(n);

			GameObject go = null;

			if(m==0)	//front
			{
				go = Instantiate(obj, Lane_Start[n].position + Vector3.up * 0.5f, Quaternion.Euler(0,0,0), Lane_Start[n]);
				go.GetComponent<Enemy>().Start_Popup = true;
				go.GetComponent<Enemy>().Initialized = true;
			}
			else if(m==1) // in out
			{
				go = Instantiate(obj,Lane_Start[n].position + Vector3.up * Random.Range(2f,5f) + (Random.Range(0,2)==0 ? Vector3.right : Vector3.left) * 20, Quaternion.Euler(0,0,0), Lane_Start[n]);
				go.GetComponent<Enemy>().Start_Flyin = true;
				go.GetComponent<Enemy>().Initialized = true;
			}
			else
			{
				go = Instantiate(obj,Lane_Start[n].position + Vector3.up*15, Quaternion.Euler(0,0,0), Lane_Start[n]);
				go.GetComponent<Enemy>().Start_Dropping = true;
				go.GetComponent<Enemy>().Initialized = true;
			}

			go.GetComponent<Enemy>().LaneNumber = n;
			go.GetComponent<Enemy>().StartLane = Lane_Start[n];
			go.GetComponent<Enemy>().EndLane = Lane_End[n];

			EnemyList.Add(go);

			if(Difficulty > 1)
				go.GetComponent<Enemy>().Health = Difficulty<2?1:2;
		}
	}
}
/// <summary>
/// Pcs starts at 1. Remove decrements only while Pcs is above 1 and returns false at 1, so deleting
/// the entry is left to the caller.
/// </summary>
[System.Serializable]
public class ItemData
{
	public int ID;
	public int Pcs;

	public ItemData()
	{
		ID = 0;
		Pcs = 1;
	}

	public void Add()
	{
		Pcs++;
	}

	public bool Remove()
	{
		if(Pcs>1)
		{
			Pcs--;
			return true;
		}
		return false;
	}
}

/// <summary>
/// The constructor creates both lists, so a new SaveData never has null lists.
/// </summary>
[System.Serializable]
public class SaveData
{
	public List<PetData> PetData;
	public List<ItemData> ItemData;

	public SaveData()
	{
		PetData = new List<PetData>();
		ItemData = new List<ItemData>();
	}
}

/// <summary>
/// Same ID and Pcs shape as ItemData, kept as a separate type for the pet list in SaveData.
/// </summary>
[System.Serializable]
public class PetData : ItemData
{
}
