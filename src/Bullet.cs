/*
 * Moves a projectile along its lane from StartLane toward EndLane each frame and removes it when
 * it arrives or after it has been triggered. Behaviour depends on the object's tag. "Bullet"
 * objects travel straight, shrinking as they near EndLane, or bounce in one of three patterns
 * while BounceMode is nonzero. "EnemyBullet" objects move 1.5 times faster and are removed once
 * they drop to 5 units below EndLane's height. Trigger arms a 0.2-second countdown that Update
 * runs before calling KillBullet.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	public bool Explosive;
	public bool Static;
	public bool Piercing;
	public Sprite[] Candies;
	public GameObject SpawnOnTrigger;

	[HideInInspector]
	public Transform StartLane;
	[HideInInspector]
	public Transform EndLane;
	[HideInInspector]
	public int Index;

	[HideInInspector]
	public int BounceMode = 0; //Standard #0
	[HideInInspector]
	public float BounceTimer = 2.5f;

	/// <summary>
	/// Movement is per frame, not per second: standard travel moves 40 * 0.0005 = 2% of the lane
	/// vector each frame, so a lane of (0,20,0) gives steps of 0.4.
	/// </summary>
	private float Speed = 40;
	private bool BounceTriggerX = false;
	private bool BounceTriggerY = false;
	private bool Triggered = false;
	private float DestructTimer;

	// Use this for initialization
	void Start(){
		if(Candies.Length > 0){
			// Random.Range with int arguments excludes the upper bound, so every index is valid.
			GetComponent<SpriteRenderer>().sprite = Candies[Random.Range(0, Candies.Length)];
		}
		if(Explosive){
			// Explosive bullets never travel; Update removes them after the countdown.
			Trigger();
		}
	}

	public void Trigger(){
		// Only the first trigger of a non-bouncing bullet hides its sprite; repeated calls still
		// restart the timer and spawn again.
		if(!Triggered && BounceMode == 0){
			if(GetComponent<SpriteRenderer>() != null){
				GetComponent<SpriteRenderer>().sprite = null;
			}
		}
		Triggered = true;
		DestructTimer = 0.2f;
		if(SpawnOnTrigger != null){
			Instantiate(SpawnOnTrigger, this.transform.position, Quaternion.Euler(0,0,0));
		}
	}

	public void KillBullet(){
		if(BounceMode > 0 && Piercing){
			return;
		}
		// Iterates backward because unparenting removes each child from the list; detached
		// children outlive the bullet.
		for(int t = transform.childCount - 1; t >= 0; t--){
			if(transform.GetChild(t).GetComponent<ParticleSystem>() != null){
				transform.GetChild(t).GetComponent<ParticleSystem>().Stop();
			}
			transform.GetChild(t).parent = null;
		}
		Destroy(this.gameObject);
	}

	// Update is called once per frame
	void Update () {

		//Player Bullets
		if(tag == "Bullet"){

			//If shot explode
			if(Triggered){
				if(DestructTimer > 0){
					DestructTimer-=Time.deltaTime;
				} else{
					KillBullet();
				}
				// A triggered standard bullet stops moving, while bouncing ones keep moving
				// through the countdown.
				if(BounceMode == 0){
					return;
				}
			}

			//Otherwise
			if(!Explosive && !Static){

				if(BounceMode > 0){
					//Bounce Mode

					float Distance = Vector3.Distance(transform.position, EndLane.position);
					// Scale is 0.5 at EndLane, 0.75 at 10 units away and 1.0 at 20.
					transform.localScale = Vector3.one * (0.5f + ((Distance / 20) * 0.5f));

					if(BounceTimer > 0){
						BounceTimer-=Time.deltaTime;
					} else{
						// Clearing BounceMode first lets KillBullet destroy piercing bullets too.
						BounceMode = 0;
						KillBullet();
					}

					if(BounceMode == 1){
						//Bullet #1
						Vector3 Predict = new Vector3(0,0,0);
						// Mode 1 zigzags: x reverses at ±10 and y reverses above EndLane or below
						// StartLane, giving steps of ±0.6 in x and ±0.16 in y per frame.
						if(transform.position.x > 10){
							BounceTriggerX = false;
						}
						if(transform.position.x < -10){
							BounceTriggerX = true;
						}
						if(transform.position.y > EndLane.position.y){
							BounceTriggerY = true;
						}
						if(transform.position.y < StartLane.position.y){
							BounceTriggerY = false;
						}
						Predict = new Vector3(BounceTriggerX ? 15 : -15, BounceTriggerY ? -4 : 4, 0);
		  			Vector3 PredictionForce = Predict * Speed * 0.001f;
		  			transform.position += PredictionForce;
					}
					else if(BounceMode == 2){
						//Bullet #2
						Vector3 PredictionForce = ((EndLane.position - StartLane.position) * Speed * 0.001f);
						// The flag is read before being updated, so a reversal takes effect one
						// frame after the boundary is crossed.
						if(BounceTriggerY){
							PredictionForce = new Vector3(PredictionForce.x * -1f, PredictionForce.y * -1f, 0);
						}
						if(transform.position.y > EndLane.position.y){
							BounceTriggerY = true;
						}
						if(transform.position.y < StartLane.position.y){
							BounceTriggerY = false;
						}
						transform.position += PredictionForce;
					}
					else if(BounceMode == 3){
						//Bullet #3
						Vector3 Predict = new Vector3(0,0,0);
						if(transform.position.x > 10){
							BounceTriggerX = false;
						}
						if(transform.position.x < -10){
							BounceTriggerX = true;
						}
						if(transform.position.y > EndLane.position.y){
							BounceTriggerY = true;
						}
						if(transform.position.y < StartLane.position.y){
							BounceTriggerY = false;
						}
						// Same bounds as mode 1 but steep: ±0.16 in x and ±0.6 in y per frame.
						Predict = new Vector3(BounceTriggerX ? 4 : -4, BounceTriggerY ? -15 : 15, 0);
						Vector3 PredictionForce = Predict * Speed * 0.001f;
						transform.position += PredictionForce;
					}

				} else{
					// On arrival within 0.01 units, a bullet with a spawn object triggers it
					// before being destroyed.
					if(Vector3.Distance(transform.position, EndLane.position) > 0.01f){
						//Standard
						Vector3 Predict = ((EndLane.position - StartLane.position) * Speed * 0.0005f);
			  		transform.position += Predict;
						float Distance = Vector3.Distance(transform.position, EndLane.position);
						transform.localScale = Vector3.one * (0.5f + ((Distance / 20) * 0.5f));

					} else{
						if(SpawnOnTrigger != null){
							Trigger();
						}
						KillBullet();
					}
				}
				transform.Rotate(new Vector3(0,0,5));
			}

		} else if(tag == "EnemyBullet"){

			//If shot explode
			if(Triggered){
				if(DestructTimer > 0){
					DestructTimer-=Time.deltaTime;
				} else{
					KillBullet();
				}
				if(BounceMode == 0){
					return;
				}
			}

			//Otherwise
			if(!Explosive && !Static){
				if(transform.position.y > EndLane.position.y - 5){
					// Enemy bullets step 3% of the lane vector per frame. They grow with distance
					// from StartLane, from 0.25 up to 0.5 at 20 units.
					Vector3 Predict = ((EndLane.position - StartLane.position) * Speed * 0.0005f * 1.5f);
		  		transform.position += Predict;

					float Distance = Vector3.Distance(transform.position, StartLane.position);
					transform.localScale = Vector3.one * (0.25f + ((Distance / 20) * 0.25f));
				} else{
					KillBullet();
				}
				transform.Rotate(new Vector3(0,0,1));
			}

		}
	}
}
