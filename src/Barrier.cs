/*
 * Takes Amount times Count off Health, floored at zero, and shows the sprite for the share of
 * health lost.
 */
using UnityEngine;

public class Barrier : MonoBehaviour
{
	public float Health;
	public float IntialHealth;
	public Sprite[] States;

	public void Damage(float Amount, int Count)
	{
		Health -= Amount * Count;
		if(Health < 0)
			Health = 0;

		// States[0] whole, the last one gone
		int index = Health > 0 ? (int)((1 - Health / IntialHealth) * (States.Length - 1)) : States.Length - 1;
		// With 300 initial health and 3 sprites, 100 left gives (1 - 1/3) * 2 = 1.33, so index 1.
		GetComponent<SpriteRenderer>().sprite = States[index];
	}
}
