/*
 * Start and Update have empty bodies, so this component changes no behaviour.
 */
using UnityEngine;

public class SpriteAnimator : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
