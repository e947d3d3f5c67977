/*
 * A shot that grows in scale each frame while it can move.
 */
using UnityEngine;

public class SoundWaveShot : Shot
{
	private Transform thisTransform;

	public Vector3 GrowRate = Vector3.one;

	protected override void Start()
	{
		base.Start();
		this.thisTransform = base.transform;
	}

	private void Update()
	{
		if (this.canMove)
		{
			// Growth is linear: a GrowRate of (1,1,1) adds one unit of scale per second.
			this.thisTransform.localScale += this.GrowRate * Time.deltaTime;
		}
	}

	public override void Reflect()
	{
		base.Reflect();
		// Reflecting stops the growth for good and keeps the current size.
		this.GrowRate = Vector3.zero;
	}
}
