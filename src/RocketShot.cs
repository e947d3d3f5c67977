/*
 * A shot that flies sideways along a sine wave around its starting height, speeding up and
 * widening its swing as it goes.
 */
using UnityEngine;

public class RocketShot : Shot
{
	public float Magnitude;

	public float MagnitudeAcc;

	public float Frequency;

	public float MoveSpeed;

	public float MoveAcceleration;

	private Transform thisTransform;

	private float firstY;

	private float initialMoveSpeed;

	protected override void Start()
	{
		this.thisTransform = base.transform;
		this.firstY = this.thisTransform.position.y;
		this.initialMoveSpeed = this.MoveSpeed;
		base.Start();
	}

	private void Update()
	{
		// Height is set fresh each frame rather than accumulated. With Magnitude 1 and Frequency 2
		// it swings within firstY plus or minus 1, and only Velocity.x scales the horizontal step.
		float y = this.firstY + Mathf.Sin(Time.time * this.Frequency) * this.Magnitude;
		float x = this.thisTransform.position.x + this.MoveSpeed * this.Velocity.x * Time.deltaTime;
		this.thisTransform.position = new Vector2(x, y);
		// Speed and amplitude grow exponentially. With MoveAcceleration 0.5, speed is about 1.65
		// times its start after one second.
		this.MoveSpeed += this.MoveSpeed * this.MoveAcceleration * Time.deltaTime;
		this.Magnitude += this.Magnitude * this.MagnitudeAcc * Time.deltaTime;
	}

	public override void Reflect()
	{
		base.Reflect();
		// Restores the launch speed and flips the sprite vertically, while base.Reflect negates
		// Velocity and so turns the x motion around.
		this.MoveSpeed = this.initialMoveSpeed;
		this.thisTransform.localScale = new Vector2(this.thisTransform.localScale.x, this.thisTransform.localScale.y * -1f);
	}
}
