/*
 * A flask hazard slides along its lane at a fixed rate, pulses between white and red, and explodes
 * after 30 seconds of Playing time. Touching a "Barrier" or "Flask" collider stops it, and a
 * stopped flask is what sends its spawning Enemy away. A player bullet destroys both itself and
 * the flask.
 */
using UnityEngine;

public class EnemyBlock : MonoBehaviour {

	private float Timer = 30;
	private bool Switch = false;
	private SpriteRenderer Renderer;
	[HideInInspector]
	public Transform StartLane;
	[HideInInspector]
	public Transform EndLane;

	public bool Stop;
	public GameObject Explosion;

	void Start () {
		Renderer = GetComponent<SpriteRenderer>();
	}

	public void Explode(){
		Instantiate(Explosion, transform.position, Quaternion.Euler(0,0,0));
		Destroy(this.gameObject);
	}
	
	void Update () {
		if(GameManager.Instance.GameMode != GameMode.Playing){
			return;
		}
		if(Timer > 0){
			Timer-=Time.deltaTime;
		} else{
			Explode();
		}

		if(Switch){
			Renderer.color = Color.Lerp(Renderer.color, new Color(1,1,1), 0.05f);
			// Green is the channel that drops toward red, so it serves as the pulse's turning
			// point.
			if(Renderer.color.g > 0.95f){
				Switch = false;
			}
		} else{
			Renderer.color = Color.Lerp(Renderer.color, new Color(1,0,0), 0.05f);
			if(Renderer.color.g <= 0.1f){
				Switch = true;
			}
		}

		if(!Stop){
			// A fixed speed of 5 gives 0.25% of the lane vector per frame.
			Vector3 Predict = ((EndLane.position - StartLane.position) * (5f * 0.0005f));
			transform.position += Predict;
		}
	}

	void OnTriggerEnter2D(Collider2D Col){
		if(Col.tag == "Barrier" || Col.tag == "Flask"){
			Stop = true;
		} else if(Col.tag == "Bullet"){
			Instantiate(ResourceBank.Instance.HitParticle, transform.position, Quaternion.Euler(0f,0f,0f));
			Destroy(Col.gameObject);
			Destroy(this.gameObject);
		}
	}

}
