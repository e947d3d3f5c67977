/*
 * Either destroys its object Delay seconds after Start or, with JustInactivate, hides it Delay
 * seconds after each enable. Cycling keeps switching the object off and on every Delay seconds.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour
{
    public bool JustInactivate;
    public bool Cycling;
    public float Delay = 1f;

    private void Start()
    {
        if (!JustInactivate)
        {
            // Invoke finds the method by its name string, so renaming DestroyThis stops this call
            // from reaching it.
            Invoke("DestroyThis", Delay);
        }
    }

    void OnEnable()
    {
        if (JustInactivate)
        {
            Invoke("InactivateThis", Delay);
        }
    }

    private void DestroyThis()
    {
        Destroy(this.gameObject);
    }

    private void InactivateThis()
    {
        this.gameObject.SetActive(false);
        // Only in Cycling mode does the object come back.
        if (Cycling)
        {
            Invoke("ReactivateThis", Delay);
        }
    }

    private void ReactivateThis()
    {
        this.gameObject.SetActive(true);
        if (Cycling)
        {
            Invoke("InactivateThis", Delay);
        }
    }

}
