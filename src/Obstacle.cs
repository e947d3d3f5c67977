/*
 * Tags a scene object as an obstacle with one flag about shots.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public bool DontCollideWithShots;
}
