/*
 * Moves the player between four lanes, fires shots and bombs down the current lane, drains Fever
 * and applies items. The MoveLeft, MoveRight, Fire and FireBomb flags are read and cleared only in
 * a Playing frame, so one raised while paused acts on the first Playing frame. The EnemyManager's
 * lane children give both the player's spot and each shot's path.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	[HideInInspector] public int index;
	[HideInInspector] public bool MoveLeft, MoveRight, Fire, FireBomb;

	public int GunType = 1;
	public GameObject[] Bullets;
	public float[] FireRate;
	public GameObject Bomb;
	public Sprite[] AnimSprites;
	public bool AdminMode;

	[HideInInspector] public AnimationStatus AnimStatus;
	[HideInInspector] public float LifeLossTimer;
	[HideInInspector] public float ShakeTimer;
	[HideInInspector] public bool Fever;
	[HideInInspector] public bool Shield;
	[HideInInspector] public int ShieldHealth;
	[HideInInspector] public GameObject Pet;
	[HideInInspector] public GameObject PetObj;

	private float FireTimer;
	private float FeverValue;

	void Update()
	{
		GameManager GM = GameManager.Instance;

		if(LifeLossTimer > 0)
			LifeLossTimer -= Time.deltaTime;
		if(ShakeTimer > 0)
			ShakeTimer -= Time.deltaTime;

		// Hit falls back to Idle once LifeLossTimer is down to 2.5; the enum value indexes
		// AnimSprites (Idle 0, Hit 1, Die 2).
		if(AnimStatus == AnimationStatus.Hit && LifeLossTimer <= 2.5f)
			AnimStatus = AnimationStatus.Idle;
		if((int)AnimStatus < AnimSprites.Length)
			GetComponent<SpriteRenderer>().sprite = AnimSprites[(int)AnimStatus];

		if(GM.GameMode == GameMode.Playing)
		{
			if(MoveLeft && index > 0)
				index--;
			if(MoveRight && index < 3)
				index++;

			Transform LaneStart = GM.EnemyManager.transform.GetChild(index);
			Transform LaneEnd   = LaneStart.GetChild(0);

			// FireTimer keeps falling while Fire is unset, so the first shot after a pause leaves
			// at once; GunType counts from 1, so GunType 2 uses Bullets[1] and FireRate[1].
			FireTimer -= Time.deltaTime;
			if(Fire && FireTimer <= 0)
			{
				Bullet B = Shoot(Bullets[GunType - 1], LaneStart, LaneEnd);
				if(Fever)
					B.BounceMode = GunType < 3 ? GunType : 3;
				FireTimer = FireRate[GunType - 1];
			}

			if(FireBomb && GM.Bombs > 0)
			{
				Shoot(Bomb, LaneStart, LaneEnd);
				GM.Bombs--;
				PlayerPrefs.SetInt("P_Bombs", GM.Bombs);
				GM.GameUI.UpdateBombs();
			}

			MoveLeft = MoveRight = Fire = FireBomb = false;

			// the bar drains from 100 to 0 in 10 seconds
			if(Fever)
			{
				// FeverValue keeps the fractions the int GM.Fever would lose: at 60 frames a
				// second each frame drains about 0.17, which only adds up in the float; it resyncs
				// when GM.Fever was changed elsewhere, as by ApplyFrenzy.
				if(GM.Fever != (int)FeverValue)
					FeverValue = GM.Fever;
				FeverValue -= 10 * Time.deltaTime;
				GM.Fever = FeverValue > 0 ? (int)FeverValue : 0;
				GM.GameUI.UpdateFeverBar(GM.Fever);
				if(GM.Fever <= 0)
					Fever = false;
			}
		}

		if(index >= 0)
		{
			Vector3 Position = GM.EnemyManager.transform.GetChild(index).GetChild(0).position;
			if(ShakeTimer > 0)
				Position += Vector3.right * Random.Range(-0.2f, 0.2f);
			transform.position = Position;
		}
	}

	Bullet Shoot(GameObject Prefab, Transform LaneStart, Transform LaneEnd)
	{
		Bullet B = Instantiate(Prefab, LaneEnd.position, Quaternion.Euler(0,0,0)).GetComponent<Bullet>();
		B.StartLane = LaneEnd;
		B.EndLane = LaneStart;
		return B;
	}

	public void UseItem(int ID)
	{
		GameManager GM = GameManager.Instance;

		if(!GM.ItemExists(ID))
			return;

		// Shield and Frenzy always use up the item; Freeze and extra life only when their call
		// returns true.
		bool Used = true;

		switch(ID)
		{
		case 0:
			Used = GM.EnemyManager.Freeze();
			break;
		case 1:
			ApplyShield();
			break;
		case 2:
			ApplyFrenzy();
			break;
		case 3:
			Used = GM.AddLife();
			break;
		}

		if(Used)
			GM.RemoveItem(ID);
	}

	public void ApplyShield()
	{
		Shield = true;
		ShieldHealth = 3;
	}

	public void ApplyFrenzy()
	{
		GameManager.Instance.Fever = 100;
		Fever = true;
		GameManager.Instance.GameUI.UpdateFeverBar(100);
	}

	private void OnTriggerEnter2D(Collider2D Col)
	{
		if(Col.tag == "EnemyBullet")
		{
			GameManager.Instance.LifeLoss(1);
			Destroy(Col.gameObject);
		}
	}
}
