/*
 * Turns shots back as they enter its trigger and wears down as it absorbs them, destroying itself
 * once MaxDamageValue reaches zero.
 */
using System;
using UnityEngine;

public class ShotReflector : MonoBehaviour
{
	[HideInInspector]
	public Transform ParentTransform;

	[HideInInspector]
	public int MaxDamageValue;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Shot")
		{
			Shot shot = other.transform.GetComponent<Shot>();
			// The shot takes ParentTransform as its origin, so a second contact with the same shot
			// is ignored and it cannot hit that owner.
			if (shot.ShotOrigin != this.ParentTransform)
			{
				shot.ShotOrigin = this.ParentTransform;
				shot.Reflect();
				// A budget of 30 survives two shots of Damage 10 and is destroyed by the third.
				this.MaxDamageValue -= shot.Damage;
				if (this.MaxDamageValue <= 0)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
		}
	}

	public void AddDamage(int damage)
	{
		this.MaxDamageValue -= damage;
		if (this.MaxDamageValue <= 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
