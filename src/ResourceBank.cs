/*
 * Holds the prefabs, clips, fonts and sprites that other scripts reach through the static
 * Instance, which Awake sets, so Instance is null until one bank has awoken and names the last one
 * to wake.
 */
using UnityEngine;

public class ResourceBank : MonoBehaviour
{
	public static ResourceBank Instance;

	public GameObject EnemyDie;
	public GameObject FlaskObject;
	public GameObject EnemyBullet;
	public GameObject ExplosionParticle;
	public GameObject HitParticle;
	public GameObject FrozenParticle;
	public GameObject FreezeObject;
	public GameObject BombItem;
	public GameObject ItemAcquire;
	public GameObject PHitParticle;

	public GameObject[] Items;
	public GameObject[] Pets;

	public AudioClip eHit;
	public AudioClip eGrow;
	public AudioClip Alert_StartCount;
	public AudioClip pFreeze;
	public AudioClip UIWin;
	public AudioClip UILose;
	public AudioClip UIStart;
	public AudioClip UIBuzzer;
	public AudioClip pHit;
	public AudioClip BGS_TickTock30;
	public AudioClip BGS_TickTock15;

	public Font EnglishFont;
	public Font KoreanFont;

	public Sprite[] StageIntros;
	public Sprite[] PumpkinVillageBG;
	public Sprite[] StageBG;

	void Awake()
	{
		Instance = this;
	}

	public string RetrieveItemDescription(int ID)
	{
		// Only a language of exactly "Korean" gets Korean text; every other language gets English.
		bool Korean = Localization.language == "Korean";

		switch(ID)
		{
		case 0:
			return Korean ? "5초 동안 적을 얼려요!" : "Freezes enemies for 5 Seconds!";
		case 1:
			return Korean ? "방어막이 공격을 막아줘요!" : "A Shield blocks the hits!";
		case 2:
			return Korean ? "바로 피버 상태가 돼요!" : "Puts you in Fever at once!";
		case 3:
			return Korean ? "생명을 하나 더 줘요!" : "Gives you one extra Life!";
		}

		// IDs follow Player.UseItem (0 freeze, 1 shield, 2 frenzy, 3 life); any other ID returns
		// "Error" instead of throwing.
		return "Error";
	}
}
