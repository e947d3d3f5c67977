/*
 * A shot that chases a drone found by tag. A player weapon's missile chases the Bot, or the
 * Opponent if no Bot exists, and any other missile chases the Player. Each frame it turns
 * gradually toward the target and moves straight at it.
 */
using UnityEngine;

public class HommingMissileShot : Shot
{
	private Transform target;

	private Transform thisTransform;

	public float MoveSpeed;

	public float HommingFactor;

	private bool targetIsPlayer;

	protected override void Start()
	{
		this.thisTransform = base.transform;
		if (this.ParentWeapon.IsAPlayerWeapon)
		{
			GameObject targetObject = GameObject.FindGameObjectWithTag("Bot");
			if (targetObject == null)
			{
				targetObject = GameObject.FindGameObjectWithTag("Opponent");
			}
			this.target = targetObject.transform;
		}
		else
		{
			this.target = GameObject.FindGameObjectWithTag("Player").transform;
			this.targetIsPlayer = true;
		}
		base.Start();
	}

	private void Update()
	{
		Vector3 vector = this.target.position - this.thisTransform.position;
		vector.z = 0f;
		// The sprite faces up when chasing a drone and down when chasing the player, so the
		// rotation is measured from that axis. HommingFactor times deltaTime sets how far it turns
		// per frame.
		this.thisTransform.rotation = Quaternion.Slerp(this.thisTransform.rotation, Quaternion.FromToRotation(this.targetIsPlayer ? Vector3.down : Vector3.up, vector), this.HommingFactor * Time.deltaTime);
		// Movement follows the direct line to the target rather than the current rotation.
		this.thisTransform.position += vector.normalized * this.MoveSpeed * Time.deltaTime;
	}

	public override void Reflect()
	{
		base.Reflect();
		this.targetIsPlayer = this.ParentWeapon.IsAPlayerWeapon;
		// After base.Reflect the shot belongs to the other side, so a non-player missile now
		// chases the Bot or Opponent and a player missile chases the Player.
		if (!this.ParentWeapon.IsAPlayerWeapon)
		{
			GameObject targetObject = GameObject.FindGameObjectWithTag("Bot");
			if (targetObject == null)
			{
				targetObject = GameObject.FindGameObjectWithTag("Opponent");
			}
			this.target = targetObject.transform;
		}
		else
		{
			this.target = GameObject.FindGameObjectWithTag("Player").transform;
		}
	}
}
