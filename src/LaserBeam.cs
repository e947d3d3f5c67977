/*
 * Draws a horizontal beam from this object each frame and stops it at the first hit on HitLayers
 * outside the beam's own hierarchy. A hit on a drone tag raises OnHitDrone with that tag, and any
 * other hit raises OnHitSomething with the object. Both events fire on every frame the beam
 * touches something.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    public delegate void HitDroneDelegate(string droneTag);
    public delegate void HitSomethingDelegate(GameObject hitObject);
    public event HitDroneDelegate OnHitDrone;
    public event HitSomethingDelegate OnHitSomething;

    public float Length = 20f;
    public LayerMask HitLayers;

    private LineRenderer lineRenderer;
    private static readonly string[] droneTags = { "Player", "PlayerCollider", "Bot", "BotCollider", "Opponent", "OpponentCollider" };

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        Vector2 origin = transform.position;
        // The sign of the world x scale sets the facing, so a lossyScale.x of -2 gives the
        // direction (-1, 0).
        Vector2 direction = new Vector2(Mathf.Sign(transform.lossyScale.x), 0);
        Vector2 end = origin + direction * Length;

        foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, Length, HitLayers))
        {
            // Colliders that share this beam's root, such as the drone carrying it, are ignored.
            if (hit.collider.transform.root == transform.root)
            {
                continue;
            }

            end = hit.point;
            // Both the body tags and the collider tags of player, bot and opponent count as drone
            // hits.
            if (System.Array.IndexOf(droneTags, hit.collider.tag) >= 0)
            {
                if (OnHitDrone != null)
                {
                    OnHitDrone(hit.collider.tag);
                }
            }
            else if (OnHitSomething != null)
            {
                OnHitSomething(hit.collider.gameObject);
            }
            break;
        }

        // With no hit, end stays at the full Length.
        lineRenderer.positionCount = 2;
        lineRenderer.SetPosition(0, origin);
        lineRenderer.SetPosition(1, end);
    }
}
