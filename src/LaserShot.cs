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
		if (droneTag == "Player" || droneTag == "PlayerCollider")
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().AddDamage(this.ContinousDamage);
		}
		else
		{
			if (droneTag == "Bot" || droneTag == "BotCollider")
			{
				GameObject.FindGameObjectWithTag("Bot").GetComponent<BotOpponent>().AddDamage(this.ContinousDamage);
			}
			else
			{
				if (droneTag == "Opponent" || droneTag == "OpponentCollider")
				{
					GameObject.FindGameObjectWithTag("Opponent").GetComponent<Opponent>().AddDamage(this.ContinousDamage);
				}
			}
		}
	}

	private void LaserHitSomething(GameObject hitObject)
	{
		if (hitObject.tag == "Shield")
		{
			hitObject.GetComponent<Shield>().AddDamage(this.ContinousDamage);
		}
		else
		{
			if (hitObject.tag == "ShotReflector")
			{
				this.Reflect();
				// A reflector takes the damage cast to int, so a ContinousDamage of 0.5 truncates
				// to 0 and does not wear it down.
				hitObject.GetComponent<ShotReflector>().AddDamage((int)this.ContinousDamage);
			}
			else
			{
				if (hitObject.tag == "Weapon")
				{
					hitObject.GetComponent<Weapon>().ParentDrone.AddDamage(this.ContinousDamage);
				}
				else
				{
					if (hitObject.tag == "WeaponChild")
					{
						// WeaponChild objects sit one level under the Weapon, so the owning drone
						// is reached through the parent.
						hitObject.transform.parent.GetComponent<Weapon>().ParentDrone.AddDamage(this.ContinousDamage);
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
