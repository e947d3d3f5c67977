/*
 * Inspector-editable float range; each read of GetValue returns a fresh random value between Min
 * and Max.
 */
using UnityEngine;

[System.Serializable]
public class RandomRangeFloat
{
    public float Min;
    public float Max;

    public float GetValue
    {
        get
        {
            return UnityEngine.Random.Range(Min, Max);
        }
    }

}
