/*
 * Plays the attached AudioSource at a pitch derived from the key index.
 */
using UnityEngine;

public class MelodicKey : MonoBehaviour
{
	public MelodicKeyTable MelodicKeyCode = MelodicKeyTable.C1;

	public float KeyCodeToRatio(MelodicKeyTable Key)
	{
		float Ratio = 0.5f;
		// Gives 0.5 + 0.045 × index; index 10 yields 0.95.
		for (int i = 0; i < (int)Key; i++)
		{
			Ratio += 0.045f;
		}
		Debug.Log(Key);
		return Ratio;
	}

	private void Start()
	{
	}

	public void Play()
	{
		base.GetComponent<AudioSource>().pitch = this.KeyCodeToRatio(this.MelodicKeyCode);
		base.GetComponent<AudioSource>().Play();
	}

	private void Update()
	{
	}
}
