/*
 * Shield that absorbs shots from other drones on trigger contact, and damage passed to AddDamage,
 * destroying itself once ShieldValue reaches zero or below.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{

    [HideInInspector]
    public int ShieldValue;

    [HideInInspector]
    public Transform ParentTransform;

    public Transform ShotDestroyEffect;

    private Transform thisTransform;

    // Use this for initialization
    void Start()
    {
        thisTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Shot")
        {
            Shot shot = other.gameObject.GetComponent<Shot>();
            // Shots fired by the drone this shield belongs to pass through.
            if (shot.ShotOrigin != ParentTransform)
            {

                Instantiate(ShotDestroyEffect, thisTransform.position, Quaternion.identity);
                Destroy(other.gameObject);

                // With ShieldValue 80, three hits of 30 leave 50, 20 and then -10, and the last
                // one destroys the shield.
                ShieldValue -= shot.Damage;
                if (ShieldValue <= 0)
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    public void AddDamage(float damage)
    {
        // Fractions are truncated, so 12.9 damage removes 12.
        ShieldValue -= (int)damage;
        if (ShieldValue <= 0)
        {
            Destroy(this.gameObject);
        }
    }
}
