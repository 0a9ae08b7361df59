/*
 * A companion that orbits the player along an ellipse and repeats an effect on a fixed period.
 * Start finds the Player and loads the period for Effect. Update runs only in GameMode.Playing,
 * counts the timer down and, at zero, applies the effect and reloads the period. ReturnDescription
 * returns Korean or English text for the effect.
 */
using System;
using UnityEngine;

public class Pet : MonoBehaviour
{
	private Player Player;

	private float Angle;

	private float PetEffectTimer;

	public PetGrade Grade;

	public PetEffect Effect;

	private void Start()
	{
		// Only this lookup sets Player, and Update relies on it.
		this.Player = UnityEngine.Object.FindObjectOfType<Player>();
		base.transform.position = this.Player.transform.position + Vector3.up;
		this.Angle = 0f;
		// The timer starts at a full period, so the first effect comes one period after spawning.
		switch (this.Effect)
		{
		case PetEffect.Bomb:
			this.PetEffectTimer = 60f;
			break;
		case PetEffect.Freeze:
			this.PetEffectTimer = 45f;
			break;
		case PetEffect.Frenzy:
			this.PetEffectTimer = 30f;
			break;
		case PetEffect.Shield:
			this.PetEffectTimer = 60f;
			break;
		default:
			return;
		}
	}

	private void Update()
	{
		if (GameManager.Instance.GameMode != GameMode.Playing)
		{
			return;
		}
		// At 3 degrees per frame, one orbit takes 120 frames.
		this.Angle += 3f;
		if (this.Angle >= 360f)
		{
			this.Angle -= 360f;
		}
		// The ellipse centre is 6 up and 4 left of the player, with radius 4.5 across and 1.75 up.
		base.transform.position = this.Player.transform.position + Vector3.up * 6f + Vector3.left * 4f + Vector3.up * 1.75f * Mathf.Sin(Mathf.Deg2Rad * this.Angle) + Vector3.right * 4.5f * Mathf.Cos(Mathf.Deg2Rad * this.Angle);
		if (this.PetEffectTimer <= 0f)
		{
			switch (this.Effect)
			{
			case PetEffect.Bomb:
				GameManager.Instance.Bombs++;
				// The new bomb count is also stored under "P_Bombs".
				PlayerPrefs.SetInt("P_Bombs", GameManager.Instance.Bombs);
				this.PetEffectTimer = 60f;
				break;
			case PetEffect.Freeze:
				GameManager.Instance.EnemyManager.Freeze();
				this.PetEffectTimer = 45f;
				break;
			case PetEffect.Frenzy:
				this.Player.ApplyFrenzy();
				this.PetEffectTimer = 30f;
				break;
			case PetEffect.Shield:
				this.Player.ApplyShield();
				this.PetEffectTimer = 60f;
				break;
			default:
				return;
			}
		}
		else
		{
			this.PetEffectTimer -= Time.deltaTime;
		}
	}

	public string ReturnDescription()
	{
		switch (this.Effect)
		{
		case PetEffect.Bomb:
			if (Localization.language == "Korean")
			{
				return "60초마다 폭탄을 보충해줘요!";
			}
			return "Refills bomb Every 60 Seconds!";
		case PetEffect.Freeze:
			if (Localization.language == "Korean")
			{
				return "45초마다 적을 얼려요!";
			}
			return "Freezes Enemy Every 45 Seconds!";
		case PetEffect.Frenzy:
			if (Localization.language == "Korean")
			{
				return "30초마다 속도를 올려줘요!";
			}
			return "Puts you in Frezny Every 30 Seconds!";
		case PetEffect.Shield:
			if (Localization.language == "Korean")
			{
				return "60초마다 방어막을 씌워요!";
			}
			return "Give you Shield Every 60 Seconds!";
		default:
			break;
		}
		// Reached only for an effect with no case above.
		return "Error";
	}
}
