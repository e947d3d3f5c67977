/*
 * Base for all projectiles: it holds velocity, damage and origin, starts moving in Start, and
 * resolves trigger contacts. A hit collider is first mapped to its drone root, then checked in
 * order against Player, Opponent, Bot, GameBorder and Obstacle. Drone hits apply damage, play
 * effects and destroy the shot, while borders and obstacles only destroy it. OnShotDestroyed
 * reports true for a drone hit other than the player and false for a border or obstacle.
 */
using System;
using UnityEngine;

public class Shot : MonoBehaviour
{
	public enum ShotTypes : byte
	{
		Normal,
		Rocket
	}

	public Vector2 Velocity;

	public int Damage = 10;

	protected Rigidbody2D thisRigid;

	public Shot.ShotTypes ShotType;

	[HideInInspector]
	public Transform ShotOrigin;

	[HideInInspector]
	public Weapon ParentWeapon;

	[HideInInspector]
	public bool Reflected;

	public Transform DestroyEffect;

	private AudioSource audioSource;

	public AudioClip DamageSound;

	[Range(0f, 1f)]
	public float DamageSoundVolume;

	public AudioClip[] VoiceEffects;

	/// <summary>
	/// While false the shot is held still; Start and the SoundWaveShot growth both check it.
	/// </summary>
	protected bool canMove = true;

	public bool CanGoThroughObstacles;

	private Camera mainCamera;

	/// <summary>
	/// Hits of 35 damage or more shake the camera, and on non-player drones they may also play a
	/// voice clip.
	/// </summary>
	private readonly int MinDamageToShakeCamera = 35;

	public CustomEvents.ShotResultDelegate OnShotDestroyed;

	private void Awake()
	{
		// The rigidbody is fetched in Awake, so WaitBeforeMoving and SetVelocity work on a new
		// shot before its Start runs.
		this.thisRigid = base.GetComponent<Rigidbody2D>();
	}

	protected virtual void Start()
	{
		if (this.canMove)
		{
			this.thisRigid.velocity = this.Velocity;
		}
		this.audioSource = base.GetComponent<AudioSource>();
		this.mainCamera = Camera.main;
	}

	private void Update()
	{
	}

	public void WaitBeforeMoving(float delay)
	{
		this.canMove = false;
		// Sleep stops any velocity already applied, and Invoke calls CanMove by name after delay
		// seconds to restore Velocity.
		this.thisRigid.Sleep();
		base.Invoke("CanMove", delay);
	}

	private void CanMove()
	{
		this.canMove = true;
		this.thisRigid.velocity = this.Velocity;
		this.thisRigid.WakeUp();
	}

	public void SetVelocity(Vector2 newVelocity)
	{
		this.Velocity = newVelocity;
		this.thisRigid.velocity = this.Velocity;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		GameObject hitObject = null;
		// Weapon and drone-collider children are resolved to the object whose tag names the drone:
		// one parent up, or two for a WeaponChild.
		if (other.gameObject.tag == "Weapon")
		{
			hitObject = other.transform.parent.gameObject;
		}
		else
		{
			if (other.gameObject.tag == "WeaponChild")
			{
				hitObject = other.transform.parent.parent.gameObject;
			}
			else
			{
				if (other.gameObject.tag == "PlayerCollider")
				{
					hitObject = other.transform.parent.gameObject;
				}
				else
				{
					if (other.gameObject.tag == "BotCollider")
					{
						hitObject = other.transform.parent.gameObject;
					}
					else
					{
						if (other.gameObject.tag == "OpponentCollider")
						{
							hitObject = other.transform.parent.gameObject;
						}
						else
						{
							hitObject = other.gameObject;
						}
					}
				}
			}
		}
		// Every drone branch skips ShotOrigin, so a shot passes through its shooter, or through a
		// reflector's owner after a bounce.
		if (hitObject.tag == "Player" && hitObject.transform != this.ShotOrigin)
		{
			// Player hits never raise OnShotDestroyed and never play a voice effect.
			hitObject.GetComponent<Player>().RecievedShot(this);
			UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
			if (this.Damage >= this.MinDamageToShakeCamera)
			{
				this.ShakeCamera();
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			if (hitObject.tag == "Opponent" && hitObject.transform != this.ShotOrigin)
			{
				hitObject.GetComponent<Opponent>().RecievedShot(this);
				AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
				UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
				if (this.OnShotDestroyed != null)
				{
					this.OnShotDestroyed(true);
				}
				if (this.Damage >= this.MinDamageToShakeCamera)
				{
					this.ShakeCamera();
					this.PlayAVoiceEffect();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				if (hitObject.tag == "Bot" && hitObject.transform != this.ShotOrigin)
				{
					// The Bot is hurt only by player shots or reflected shots. Any other shot
					// falls through to the border and obstacle checks, which a Bot-tagged object
					// fails, so nothing happens.
					if (this.ParentWeapon.IsAPlayerWeapon || this.Reflected)
					{
						hitObject.GetComponent<BotOpponent>().RecievedShot(this);
						AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
						UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
						if (this.OnShotDestroyed != null)
						{
							this.OnShotDestroyed(true);
						}
						if (this.Damage >= this.MinDamageToShakeCamera)
						{
							this.ShakeCamera();
							this.PlayAVoiceEffect();
						}
						UnityEngine.Object.Destroy(base.gameObject);
						return;
					}
				}
				if (hitObject.tag == "GameBorder")
				{
					if (this.OnShotDestroyed != null)
					{
						this.OnShotDestroyed(false);
					}
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					if (hitObject.tag == "Obstacle" && !this.CanGoThroughObstacles)
					{
						Obstacle obstacle = hitObject.GetComponent<Obstacle>();
						// An Obstacle with no Obstacle component still stops the shot, and one
						// with DontCollideWithShots set lets it pass.
						if (obstacle == null || !obstacle.DontCollideWithShots)
						{
							if (this.OnShotDestroyed != null)
							{
								this.OnShotDestroyed(false);
							}
							UnityEngine.Object.Destroy(base.gameObject);
						}
					}
				}
			}
		}
	}

	public virtual void Reflect()
	{
		// Reverses both the stored and the physical velocity, mirrors the sprite horizontally and
		// toggles Reflected, so a second bounce clears the flag again.
		this.SetVelocity(this.Velocity * -1f);
		Transform transform = base.transform;
		transform.localScale = new Vector2(transform.localScale.x * -1f, transform.localScale.y);
		this.Reflected = !this.Reflected;
	}

	private void ShakeCamera()
	{
		// The main camera needs an Animator with a CameraShakeAnim state, and it is enabled here
		// before playing.
		Animator animator = this.mainCamera.GetComponent<Animator>();
		animator.enabled = true;
		animator.Play("CameraShakeAnim");
	}

	private void PlayAVoiceEffect()
	{
		// A voice clip plays about half the time, and only when VoiceEffects is not empty.
		if (UnityEngine.Random.value >= 0.5f)
		{
			if (this.VoiceEffects.Length > 0)
			{
				AudioClip audioClip = this.VoiceEffects[UnityEngine.Random.Range(0, this.VoiceEffects.Length)];
				AudioSource.PlayClipAtPoint(audioClip, this.thisRigid.position, 1f);
			}
		}
	}
}
