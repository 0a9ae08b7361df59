/*
 * Drives one lane enemy through ManualUpdate, which Unity does not call on its own. ManualUpdate
 * does nothing while paused, outside Playing mode or before Initialized is set. When active, it
 * animates the sprite, plays an entry move toward StartLane, and walks the enemy toward EndLane,
 * growing it as it nears the end. Trigger callbacks apply bullet hits, which end in a physics
 * tumble at zero Health, and barrier contact, which switches to eating and damages the barrier.
 * Dropping below EndLane costs one life. Flags add variants: bobbing suicide attackers, a one-off
 * flask drop, shooting every four seconds and absorbing enemies from behind.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	[HideInInspector]
	public GameManager GameManager;
	public GameObject CurrentEffectObject;
	public Sprite[] Walk;
	public Sprite[] Eat;
	public bool Suicidal;
	public bool FlaskSpawner;
	public bool Shooters;

	[HideInInspector]
	public int LaneNumber;
	[HideInInspector]
	public Transform StartLane;
	[HideInInspector]
	public Transform EndLane;

	public int Health = 1;

	public float Speed = 2;
	private int AnimationIndex;
	/// <summary>
	/// 0.05 seconds per animation frame, about 20 frames per second.
	/// </summary>
	private float WalkDelay = 0.05f;
	private float WalkTimer;
	private float FloatTimer;
	[HideInInspector]
	public float ScaleFactor = 1;

	[HideInInspector]
	public SpriteRenderer Renderer;
	[HideInInspector]
	public bool Dead;
	[HideInInspector]
	public bool Move;
	[HideInInspector]
	public bool Eating;
	[HideInInspector]
	public bool Start_Dropping;
	[HideInInspector]
	public bool Start_Popup;
	private bool Start_PopupFall;
	[HideInInspector]
	public bool Start_Flyin;
	[HideInInspector]
	public bool Initialized;
	[HideInInspector]
	public bool Stop;
	private float ShootingTimer = 0;
	/// <summary>
	/// Height at death; the falling corpse is removed once it drops below this.
	/// </summary>
	private float FallYPosition;
	private GameObject SpawnedFlask;

	// Use this for initialization
	void Start () {
		WalkTimer = WalkDelay;
		AnimationIndex = 0;
		Renderer = GetComponent<SpriteRenderer>();
		// Half the base speed plus half scaled by progress p = (Stage*10 + CurrentStage)/20. Base
		// 2 at Stage 1, CurrentStage 0 gives p = 0.5 and speed 1.5; at p = 1 it equals the base
		// speed.
		this.Speed = (0.5f * this.Speed) + (0.5f * (((GameManager.Instance.Stage * 10 + GameManager.Instance.CurrentStage) / 20f)) * this.Speed);
	}

	public void ManualUpdate () {
		if(Time.timeScale == 0 || GameManager.Instance.GameMode != GameMode.Playing || !Initialized){
			return;
		}
		Vector3 Predict = new Vector3(0,0,0);

		// Once its flask has stopped, the spawner eases 5% of the way toward y = 30 each frame and
		// is destroyed above 29; the rest of the update still runs.
		if(SpawnedFlask != null && SpawnedFlask.GetComponent<EnemyBlock>().Stop){
			transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, 30, 0), 0.05f);
			if(transform.position.y > 29){
				Destroy(this.gameObject);
			}
		}

		if(CurrentEffectObject != null){
			CurrentEffectObject.transform.position = transform.position;
		}

		if(Dead){
			// A hit death sets gravity to 10. On the first downward frame, velocity is zeroed and
			// gravity raised to 25 for a fast drop, and the EnemyDie effect spawns below the death
			// height.
			if(GetComponent<Rigidbody2D>().gravityScale >= 1){
				if(GetComponent<Rigidbody2D>().velocity.y < 0 && GetComponent<Rigidbody2D>().gravityScale < 25){
					GetComponent<Rigidbody2D>().velocity = Vector3.zero;
					GetComponent<Rigidbody2D>().angularVelocity = 0;
					GetComponent<Rigidbody2D>().gravityScale = 25;
				}
				if(transform.position.y < FallYPosition){
					Instantiate(ResourceBank.Instance.EnemyDie, transform.position, Quaternion.Euler(0,0,0));
					Destroy(this.gameObject);
				}
			}
			// With no gravity, the enemy instead squashes vertically and is destroyed when nearly
			// flat.
			if(GetComponent<Rigidbody2D>().gravityScale == 0){
				transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(transform.localScale.x, 0, transform.localScale.z), 0.25f);
				if(transform.localScale.y <= 0.01f){
					Destroy(this.gameObject);
				}
			}
			return;
		}



		// Animation pauses while enemies are frozen.
		if(GameManager.Instance.EnemyManager.FrozenTimer <= 0){
			if(WalkTimer > 0){
				WalkTimer-=Time.deltaTime;
				if(Eating){
					// The index may have grown past the eat array while walking, so it is clamped
					// before use.
					if(AnimationIndex > Eat.Length - 1){
						AnimationIndex = 0;
					}
					Renderer.sprite = Eat[AnimationIndex];
				}
			} else{
				// Suicidal enemies keep walking frames even while eating.
				if(Eating && !Suicidal){
					WalkTimer = WalkDelay;
					AnimationIndex++;
					if(AnimationIndex > Eat.Length - 1){
						AnimationIndex = 0;
					}
					Renderer.sprite = Eat[AnimationIndex];
				} else{
					WalkTimer = WalkDelay;
					if(AnimationIndex > Walk.Length - 1){
						AnimationIndex = 0;
					}
					Renderer.sprite = Walk[AnimationIndex];
					AnimationIndex++;
				}
			}
		}

		if(Suicidal){
			if(FloatTimer > 0){
				FloatTimer-=Time.deltaTime;
			} else{
				// FloatTimer cycles from 1 to 0 each second, so the sine makes one full bob per
				// second, adding up to ±0.1 to y. The bob applies only on frames when the enemy
				// moves.
				FloatTimer = 1f;
			}
			float Offset = (Mathf.Sin (FloatTimer * 360 * Mathf.Deg2Rad));
			Predict.y += Offset * 0.1f;
		}

		Renderer.color = Color.Lerp(Renderer.color, new Color(1, 1, 1), 0.1f);
		float Distance = Vector3.Distance(transform.position, EndLane.position);
		// Opposite of bullets: scale is 0.3 at 20 units from EndLane, 0.45 at 10 and 0.6 at
		// EndLane, times ScaleFactor.
		transform.localScale = Vector3.one * (0.3f + (((20 - Distance) / 20) * 0.3f)) * ScaleFactor;

		//Start Drop Down
		if(Start_Dropping){
			float DropStopDistance = Vector3.Distance(transform.position, StartLane.position);
			if(DropStopDistance > 0.1f){
				// The step grows as the gap shrinks: 0.02 at 15 units away and 0.3 at 1 unit,
				// stopping within 0.1.
				transform.position += (((15 - (DropStopDistance)) + (1)) * 0.02f) * Vector3.down;
			} else{
				Start_Dropping = false;
			}
		}

		if(Start_Popup){
			float PopUpStopDistance = Vector3.Distance(transform.position, StartLane.position);
			if(!Start_PopupFall){
				// Rises until 5 units from StartLane, then falls back with step (7 - distance) *
				// 0.1, e.g. 0.2 at 5 units.
				if(PopUpStopDistance < 5f){
					transform.position += (((5 - (PopUpStopDistance)) + (2)) * 0.1f) * Vector3.up;
				} else{
					Start_PopupFall = true;
				}
			} else{
				if(PopUpStopDistance > 0.1f){
					transform.position += (((5 - (PopUpStopDistance)) + (2)) * 0.1f) * Vector3.down;
				} else{
					Start_Popup = false;
				}
			}
		}

		if(Start_Flyin){
			float FlyInStopDistance = Vector3.Distance(transform.position, StartLane.position);
			transform.position = Vector3.Lerp(transform.position, StartLane.position, 0.1f);
			if(FlyInStopDistance < 0.01f){
				Start_Flyin = false;
			}
		}

		//If Still Alive
		if(Vector3.Distance(transform.position, EndLane.position) > 0.01f && !Eating && !Start_Dropping && !Start_Popup && !Start_Flyin && GameManager.Instance.EnemyManager.FrozenTimer <= 0){
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0,0,0), 0.1f);

			if(!Stop){
				// Speed 2 on a 20-unit lane moves 2 * 0.0005 * 20 = 0.02 units per frame.
				Vector3 PredictionForce = ((EndLane.position - StartLane.position) * Speed * 0.0005f);
	  			transform.position += PredictionForce + Predict;
			}

			if(FlaskSpawner){
				GameObject SF = Instantiate(ResourceBank.Instance.FlaskObject, transform.position, Quaternion.Euler(0,0,0));
				SF.GetComponent<EnemyBlock>().StartLane = this.StartLane;
				SF.GetComponent<EnemyBlock>().EndLane = this.EndLane;
				// Placed ten walking steps ahead; clearing the flag limits each enemy to one
				// flask.
				SF.transform.position = transform.position + ((EndLane.position - StartLane.position) * Speed * 0.005f);
				SpawnedFlask = SF;
				FlaskSpawner = false;
			}

			if(Shooters){
				if(ShootingTimer <= 0){
					GameObject B = Instantiate(ResourceBank.Instance.EnemyBullet, transform.position, Quaternion.Euler(0,0,0));
					B.GetComponent<Bullet>().StartLane = this.StartLane;
					B.GetComponent<Bullet>().EndLane = this.EndLane;
					B.transform.position = transform.position + ((EndLane.position - StartLane.position) * Speed * 0.005f);
					// ShootingTimer starts at 0, so the first shot is immediate. The timer only
					// counts down on frames when the enemy is walking.
					ShootingTimer = 4;
				} else{
					ShootingTimer-=Time.deltaTime;
				}
			}
		}

		//If Finish
		if(transform.position.y < EndLane.position.y){
			GameManager.Instance.LifeLoss(1);
			Instantiate(ResourceBank.Instance.ExplosionParticle, transform.position, Quaternion.Euler(0,0,0));
			Destroy(this.gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D Col){
		// Each hit triggers the bullet, adds 1 score and 5 fever, and removes 1 Health.
		if(Col.gameObject.tag == "Bullet" && !Dead && Initialized){
			AudioSource.PlayClipAtPoint(ResourceBank.Instance.eHit, Camera.main.transform.position);
			Instantiate(ResourceBank.Instance.HitParticle, transform.position, Quaternion.Euler(0,0,0));
			Col.GetComponent<Bullet>().Trigger();
			GameManager.Instance.AddScore(1);
			Health--;
			GameManager.Instance.AddFever(5);
			if(Health <= 0){
				Dead = true;
				FallYPosition = transform.position.y;
				GetComponent<Rigidbody2D>().gravityScale = 10;
				// A random sideways push of ±750, an upward 2000 and a spin of ±500; gravity 10
				// selects ManualUpdate's fall path.
				GetComponent<Rigidbody2D>().AddForce(new Vector2((Random.Range(0,2) == 0 ? 1 : -1) * 750f, 2000));
				GetComponent<Rigidbody2D>().AddTorque((Random.Range(0,2) == 0 ? 1 : -1) * 500f);
			}
		}
		if(Col.gameObject.GetComponent<Barrier>() != null){
			if(!Dead){
				if(Col.gameObject.GetComponent<Barrier>().Health > 0){
					Eating = true;
					if(Shooters){
						Stop = true;
					}
					// Entry damage shrinks with size: ScaleFactor 1 deals 3, 1.5 deals 2 and 2.5
					// deals 0.
					Col.gameObject.GetComponent<Barrier>().Damage(3 - ((ScaleFactor - 1) * 2), 1);
				} else{
					Eating = false;
					Stop = false;
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D Col){
		//Absorb from the back
		if(Col.GetComponent<Enemy>() != null){
			if(!Col.GetComponent<Enemy>().Dead && !Dead){
				// Only the lower enemy absorbs the one at most 0.1 units above it. The check
				// allows 2.5, so ScaleFactor can reach 2.55.
				if(Col.transform.position.y > transform.position.y){
						if(Col.transform.position.y - transform.position.y <= 0.1f){
							if(ScaleFactor <= 2.5f){
								Destroy(Col.gameObject);
								ScaleFactor+=0.05f;
								AudioSource.PlayClipAtPoint(ResourceBank.Instance.eGrow, Camera.main.transform.position);
								Renderer.color = new Color(0,1,0);
							}
						}
				}
			}
		}
		if(Col.gameObject.GetComponent<Barrier>() != null){
			if(Col.gameObject.GetComponent<Barrier>().Health > 0){
				Eating = true;
				if(Shooters){
					Stop = true;
				}
				// While touching, the barrier takes 3 per physics step, with no size reduction.
				// Suicidal enemies add another 3, then explode and are destroyed.
				Col.gameObject.GetComponent<Barrier>().Damage(3, 1);

				if(Suicidal){
					Col.gameObject.GetComponent<Barrier>().Damage(3, 1);
					Instantiate(ResourceBank.Instance.ExplosionParticle, transform.position, Quaternion.Euler(0,0,0));
					Destroy(this.gameObject);
				}
			} else{
				Eating = false;
				Stop = false;
			}
		}
	}

	void OnTriggerExit2D(Collider2D Col){
	}
}
