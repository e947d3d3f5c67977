/*
 * Draws a jagged lightning effect between two points using several line renderers and one light
 * object. Init instantiates all of them, hidden, and Activate shows or hides them together.
 * DrawLightning rebuilds every line on each call with fresh random offsets, and DestroyThis
 * removes the instantiated objects. Init must run before the other methods, because they use the
 * objects it creates.
 */
using UnityEngine;

public class LightningBolt
{
    public float NoiseMin;
    public float NoiseMax;

    private readonly float segmentLength;
    private LineRenderer[] lineRenderers;
    private GameObject lightObject;

    public LightningBolt(float segmentLength, int index)
    {
        this.segmentLength = segmentLength;
    }

    public void Init(int lightnings, GameObject lineRendererPrefab, GameObject lightRendererPrefab)
    {
        lineRenderers = new LineRenderer[lightnings];
        for (int i = 0; i < lightnings; i++)
        {
            lineRenderers[i] = Object.Instantiate(lineRendererPrefab).GetComponent<LineRenderer>();
        }
        lightObject = Object.Instantiate(lightRendererPrefab);
        // New objects start hidden until Activate(true) is called.
        Activate(false);
    }

    public void Activate(bool value)
    {
        foreach (LineRenderer line in lineRenderers)
        {
            line.gameObject.SetActive(value);
        }
        lightObject.SetActive(value);
    }

    public void DrawLightning(Vector2 source, Vector2 target)
    {
        float distance = (target - source).magnitude;
        Vector2 direction = (target - source) / distance;
        Vector2 normal = new Vector2(-direction.y, direction.x);
        // The segment count rounds up so that no step exceeds segmentLength: a distance of 5 with
        // a segmentLength of 2 gives 3 segments and 4 points.
        int segments = (int)System.Math.Ceiling(distance / segmentLength);

        foreach (LineRenderer line in lineRenderers)
        {
            line.positionCount = segments + 1;
            line.SetPosition(0, source);
            // Inner points sit at whole steps along the line, pushed sideways by a random amount
            // between NoiseMin and NoiseMax. The ends stay exactly on source and target, so the
            // last segment may be shorter.
            for (int i = 1; i < segments; i++)
            {
                line.SetPosition(i, source + direction * (segmentLength * i) + normal * Random.Range(NoiseMin, NoiseMax));
            }
            line.SetPosition(segments, target);
        }
        // The light sits at the midpoint of the bolt.
        lightObject.transform.position = (source + target) / 2f;
    }

    public void DestroyThis()
    {
        foreach (LineRenderer line in lineRenderers)
        {
            Object.Destroy(line.gameObject);
        }
        Object.Destroy(lightObject);
    }
}
