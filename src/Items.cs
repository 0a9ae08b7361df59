/*
 * Moves a pickup each frame from StartLane toward EndLane while it grows, then sinks it below the
 * lane end while it shrinks, waits out a timer and destroys it. Update does nothing until both
 * lanes are assigned. A trigger hit from a collider tagged "Bullet" spawns the acquire effect,
 * applies a reward chosen by Type through GameManager, and destroys the pickup.
 */
using System;
using UnityEngine;

public class Items : MonoBehaviour
{
	public ItemType Type;

	public int ItemID;

	public int PCS;

	public int Price;

	[HideInInspector]
	public Transform StartLane;

	[HideInInspector]
	public Transform EndLane;

	/// <summary>
	/// Set once the pickup comes within 0.1 of EndLane; it switches Update from sliding to sinking.
	/// </summary>
	private bool Drop;

	/// <summary>
	/// Seconds left to wait after sinking ends before the object is destroyed.
	/// </summary>
	private float DropTimer;

	private Vector3 InitialScale;

	private void Start()
	{
		this.Drop = false;
		this.DropTimer = 5f;
		this.InitialScale = base.transform.localScale;
	}

	private void Update()
	{
		if (this.StartLane != null && this.EndLane != null)
		{
			float Distance = Vector3.Distance(base.transform.position, this.EndLane.position);
			if (!this.Drop)
			{
				// Each frame adds 0.5% of the lane vector, so the trip takes about 200 frames
				// whatever the frame time.
				Vector3 Predict = (this.EndLane.position - this.StartLane.position) * 0.005f;
				base.transform.position += Predict;
				// The factor is 0.4 at distance 20 and 0.8 at the lane end; at distance 10 it is
				// 0.6.
				base.transform.localScale = (0.4f + (20f - Distance) / 20f * 0.4f) * this.InitialScale;
				if (Distance < 0.1f)
				{
					this.Drop = true;
					if (base.GetComponent<TweenScale>() != null)
					{
						base.GetComponent<TweenScale>().PlayForward();
					}
				}
			}
			else if (Distance < 4.9f)
			{
				// Closes 10% of the gap to a point 5 below EndLane each frame. Distance from
				// EndLane grows as 5·(1−0.9ⁿ) and passes 4.9 after about 38 frames, which ends
				// this branch.
				base.transform.position = Vector3.Lerp(base.transform.position, this.EndLane.position + Vector3.down * 5f, 0.1f);
				base.transform.localScale = Vector3.Lerp(base.transform.localScale, Vector3.zero, 0.1f);
			}
			else if (this.DropTimer > 0f)
			{
				this.DropTimer -= Time.deltaTime;
			}
			else
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D Col)
	{
		if (Col.tag == "Bullet")
		{
			UnityEngine.Object.Instantiate(ResourceBank.Instance.ItemAcquire, base.transform.position, Quaternion.Euler(0f, 0f, 0f));
			switch (this.Type)
			{
			case ItemType.Bomb:
				GameManager.Instance.Bombs++;
				GameManager.Instance.GameUI.UpdateBombs();
				GameManager.Instance.GameUI.MakeNotification("Extra Bomb", base.transform.position);
				UnityEngine.Object.Destroy(base.gameObject);
				break;
			case ItemType.Item:
				GameManager.Instance.AddItem(this.ItemID, 1);
				GameManager.Instance.GameUI.UpdateItemPCS();
				GameManager.Instance.GameUI.MakeNotification("Extra " + ResourceBank.Instance.Items[this.ItemID].name, base.transform.position);
				UnityEngine.Object.Destroy(base.gameObject);
				break;
			case ItemType.Gold:
				// Gold adds this pickup's PCS amount.
				GameManager.Instance.Gold += this.PCS;
				UnityEngine.Object.Destroy(base.gameObject);
				break;
			case ItemType.Life:
				GameManager.Instance.AddLife();
				UnityEngine.Object.Destroy(base.gameObject);
				break;
			}
		}
	}
}
