/*
 * A collectable powerup base. When a drone's collider enters its trigger, it applies itself to
 * that drone once and destroys itself. The drone is identified by tag: "Player", "Bot" or
 * "Opponent". Subclasses override DroneGotThisPowerup to add their effect and then call the base,
 * which marks the powerup consumed and, in multiplayer, sends its MultiplayerId. ConsumeThis is a
 * separate hook for applying the effect without that message.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
{
    /// <summary>
    /// Identifies this powerup in network messages and in PowerupManager lookups.
    /// </summary>
    public byte MultiplayerId;

    private AudioSource audioSource;
    public AudioClip SpawnSound;
    public AudioClip PlayerGotSound;

    /// <summary>
    /// Keeps a second trigger contact in the same frame from applying the powerup twice before
    /// Destroy takes effect.
    /// </summary>
    private bool isConsumed = false;

    [Tooltip("Which drones can use this powerup?")]
    public DroneNames[] SuitableDrones;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        if (audioSource != null)
        {
            audioSource.PlayOneShot(SpawnSound);
        }
    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isConsumed)
        {
            return;
        }

        if (other.gameObject.tag == "Player")
        {
            DroneGotThisPowerup(other.GetComponent<Player>());

            if (audioSource != null)
            {
                // The pickup sound plays at the world origin, not at the powerup.
                AudioSource.PlayClipAtPoint(PlayerGotSound, Vector2.zero);
            }

            Destroy(gameObject);
        }
        else if (other.gameObject.tag == "Bot")
        {
            DroneGotThisPowerup(other.GetComponent<BotOpponent>());

            Destroy(gameObject);
        }
        else if (other.gameObject.tag == "Opponent")
        {
            DroneGotThisPowerup(other.GetComponent<Opponent>());

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Marks the powerup consumed and, in multiplayer, tells the other side which powerup was
    /// taken.
    /// </summary>
    public virtual void DroneGotThisPowerup(IDrone drone)
    {
        isConsumed = true;

        if (MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {
            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.PowerupConsume, MultiplayerId }, false);
        }
    }

    public bool IsConsumed
    {
        get
        {
            return isConsumed;
        }
    }

    /// <summary>
    /// Empty by default. Subclasses apply their effect here without marking or messaging.
    /// </summary>
    public virtual void ConsumeThis(IDrone consumerDrone)
    {

    }
}
