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
		bool flag = this.canMove;
		if (flag)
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
		GameObject gameObject = null;
		// Weapon and drone-collider children are resolved to the object whose tag names the drone:
		// one parent up, or two for a WeaponChild.
		bool flag = other.gameObject.tag == "Weapon";
		if (flag)
		{
			gameObject = other.transform.parent.gameObject;
		}
		else
		{
			bool flag2 = other.gameObject.tag == "WeaponChild";
			if (flag2)
			{
				gameObject = other.transform.parent.parent.gameObject;
			}
			else
			{
				bool flag3 = other.gameObject.tag == "PlayerCollider";
				if (flag3)
				{
					gameObject = other.transform.parent.gameObject;
				}
				else
				{
					bool flag4 = other.gameObject.tag == "BotCollider";
					if (flag4)
					{
						gameObject = other.transform.parent.gameObject;
					}
					else
					{
						bool flag5 = other.gameObject.tag == "OpponentCollider";
						if (flag5)
						{
							gameObject = other.transform.parent.gameObject;
						}
						else
						{
							gameObject = other.gameObject;
						}
					}
				}
			}
		}
		// Every drone branch skips ShotOrigin, so a shot passes through its shooter, or through a
		// reflector's owner after a bounce.
		bool flag6 = gameObject.tag == "Player" && gameObject.transform != this.ShotOrigin;
		if (flag6)
		{
			// Player hits never raise OnShotDestroyed and never play a voice effect.
			gameObject.GetComponent<Player>().RecievedShot(this);
			UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
			bool flag7 = this.Damage >= this.MinDamageToShakeCamera;
			if (flag7)
			{
				this.ShakeCamera();
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			bool flag8 = gameObject.tag == "Opponent" && gameObject.transform != this.ShotOrigin;
			if (flag8)
			{
				gameObject.GetComponent<Opponent>().RecievedShot(this);
				AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
				UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
				bool flag9 = this.OnShotDestroyed != null;
				if (flag9)
				{
					this.OnShotDestroyed(true);
				}
				bool flag10 = this.Damage >= this.MinDamageToShakeCamera;
				if (flag10)
				{
					this.ShakeCamera();
					this.PlayAVoiceEffect();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				bool flag11 = gameObject.tag == "Bot" && gameObject.transform != this.ShotOrigin;
				if (flag11)
				{
					// The Bot is hurt only by player shots or reflected shots. Any other shot
					// falls through to the border and obstacle checks, which a Bot-tagged object
					// fails, so nothing happens.
					bool flag12 = this.ParentWeapon.IsAPlayerWeapon || this.Reflected;
					if (flag12)
					{
						gameObject.GetComponent<BotOpponent>().RecievedShot(this);
						AudioSource.PlayClipAtPoint(this.DamageSound, this.thisRigid.position, this.DamageSoundVolume);
						UnityEngine.Object.Instantiate<Transform>(this.DestroyEffect, this.thisRigid.position, Quaternion.identity);
						bool flag13 = this.OnShotDestroyed != null;
						if (flag13)
						{
							this.OnShotDestroyed(true);
						}
						bool flag14 = this.Damage >= this.MinDamageToShakeCamera;
						if (flag14)
						{
							this.ShakeCamera();
							this.PlayAVoiceEffect();
						}
						UnityEngine.Object.Destroy(base.gameObject);
						return;
					}
				}
				bool flag15 = gameObject.tag == "GameBorder";
				if (flag15)
				{
					bool flag16 = this.OnShotDestroyed != null;
					if (flag16)
					{
						this.OnShotDestroyed(false);
					}
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					bool flag17 = gameObject.tag == "Obstacle" && !this.CanGoThroughObstacles;
					if (flag17)
					{
						Obstacle component = gameObject.GetComponent<Obstacle>();
						// An Obstacle with no Obstacle component still stops the shot, and one
						// with DontCollideWithShots set lets it pass.
						bool flag18 = component == null || !component.DontCollideWithShots;
						if (flag18)
						{
							bool flag19 = this.OnShotDestroyed != null;
							if (flag19)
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
		Animator component = this.mainCamera.GetComponent<Animator>();
		component.enabled = true;
		component.Play("CameraShakeAnim");
	}

	private void PlayAVoiceEffect()
	{
		// A voice clip plays about half the time, and only when VoiceEffects is not empty.
		bool flag = UnityEngine.Random.value < 0.5f;
		if (!flag)
		{
			bool flag2 = this.VoiceEffects.Length > 0;
			if (flag2)
			{
				AudioClip audioClip = this.VoiceEffects[UnityEngine.Random.Range(0, this.VoiceEffects.Length)];
				AudioSource.PlayClipAtPoint(audioClip, this.thisRigid.position, 1f);
			}
		}
	}
}
