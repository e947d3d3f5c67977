/*
 * A shot that spawns a LaserBeam child and turns its hit events into continuous damage. The beam
 * reports drone hits by tag and other hits by object, and each callback applies ContinousDamage to
 * the matching Player, Bot, Opponent, Shield, reflector or weapon owner. Listeners are attached in
 * Start and removed in OnDestroy.
 */
using System;
using UnityEngine;

public class LaserShot : Shot
{
	public LaserBeam LaserBeamPrefab;

	private LaserBeam laserBeam;

	public float ContinousDamage = 1f;

	protected override void Start()
	{
		this.laserBeam = UnityEngine.Object.Instantiate<LaserBeam>(this.LaserBeamPrefab, this.thisRigid.position, Quaternion.identity);
		this.laserBeam.transform.parent = base.transform;
		// The beam is parented to the shot and given its scale, so it moves and mirrors with the
		// shot.
		this.laserBeam.transform.localScale = base.transform.localScale;
		this.laserBeam.OnHitDrone += this.LaserHitTheDrone;
		this.laserBeam.OnHitSomething += this.LaserHitSomething;
		base.Start();
	}

	private void OnDestroy()
	{
		this.laserBeam.OnHitDrone -= this.LaserHitTheDrone;
		this.laserBeam.OnHitSomething -= this.LaserHitSomething;
	}

	private void LaserHitTheDrone(string droneTag)
	{
		// Both the drone's own tag and its collider child's tag lead to the same drone, which is
		// then looked up by its main tag.
		bool flag = droneTag == "Player" || droneTag == "PlayerCollider";
		if (flag)
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().AddDamage(this.ContinousDamage);
		}
		else
		{
			bool flag2 = droneTag == "Bot" || droneTag == "BotCollider";
			if (flag2)
			{
				GameObject.FindGameObjectWithTag("Bot").GetComponent<BotOpponent>().AddDamage(this.ContinousDamage);
			}
			else
			{
				bool flag3 = droneTag == "Opponent" || droneTag == "OpponentCollider";
				if (flag3)
				{
					GameObject.FindGameObjectWithTag("Opponent").GetComponent<Opponent>().AddDamage(this.ContinousDamage);
				}
			}
		}
	}

	private void LaserHitSomething(GameObject gameObject)
	{
		bool flag = gameObject.tag == "Shield";
		if (flag)
		{
			gameObject.GetComponent<Shield>().AddDamage(this.ContinousDamage);
		}
		else
		{
			bool flag2 = gameObject.tag == "ShotReflector";
			if (flag2)
			{
				this.Reflect();
				// A reflector takes the damage cast to int, so a ContinousDamage of 0.5 truncates
				// to 0 and does not wear it down.
				gameObject.GetComponent<ShotReflector>().AddDamage((int)this.ContinousDamage);
			}
			else
			{
				bool flag3 = gameObject.tag == "Weapon";
				if (flag3)
				{
					Weapon component = gameObject.GetComponent<Weapon>();
					component.ParentDrone.AddDamage(this.ContinousDamage);
				}
				else
				{
					bool flag4 = gameObject.tag == "WeaponChild";
					if (flag4)
					{
						// WeaponChild objects sit one level under the Weapon, so the owning drone
						// is reached through the parent.
						Weapon component2 = gameObject.transform.parent.GetComponent<Weapon>();
						component2.ParentDrone.AddDamage(this.ContinousDamage);
					}
				}
			}
		}
	}

	/// <summary>
	/// Empty override: the beam is not turned around, and the base velocity flip never runs.
	/// </summary>
	public override void Reflect()
	{
	}
}
