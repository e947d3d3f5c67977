/*
 * Draws an animated lightning bolt between Target1 and Target2. Awake builds chainLength
 * LightningBolt objects, each set up with the noise range and renderer prefabs, but only the first
 * is activated and redrawn. Update redraws it at most every 0.01 seconds so its jitter changes,
 * and DestroyThis deactivates and tears down that same bolt.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lightning : MonoBehaviour
{
	[Header("Prefabs")]
	public GameObject lineRendererPrefab;

	public GameObject lightRendererPrefab;

	[Header("Config")]
	public int chainLength;

	public int lightnings;

	public float segmentLength = 0.4f;

	public float NoiseMin = -0.2f;

	public float NoiseMax = 0.2f;

	private float nextRefresh;

	public Transform Target1;

	public Transform Target2;

	private List<LightningBolt> LightningBolts { get; set; }

	private List<Vector2> Targets { get; set; }

	private void Awake()
	{
		this.LightningBolts = new List<LightningBolt>();
		this.Targets = new List<Vector2>();
		// chainLength must be at least 1, because BuildChain, Update and DestroyThis all index
		// bolt 0.
		for (int i = 0; i < this.chainLength; i++)
		{
			LightningBolt lightningBolt = new LightningBolt(this.segmentLength, i);
			lightningBolt.NoiseMin = this.NoiseMin;
			lightningBolt.NoiseMax = this.NoiseMax;
			lightningBolt.Init(this.lightnings, this.lineRendererPrefab, this.lightRendererPrefab);
			this.LightningBolts.Add(lightningBolt);
		}
		this.BuildChain();
	}

	public void BuildChain()
	{
		this.LightningBolts[0].Activate(true);
	}

	private void Update()
	{
		if (Time.time > this.nextRefresh)
		{
			// Drawing is skipped while either target is missing, but the refresh time still
			// advances.
			if (this.Target1 != null && this.Target2 != null)
			{
				this.LightningBolts[0].DrawLightning(this.Target1.position, this.Target2.position);
			}
			this.nextRefresh = Time.time + 0.01f;
		}
	}

	public void DestroyThis()
	{
		this.LightningBolts[0].Activate(false);
		this.LightningBolts[0].DestroyThis();
	}
}
