/*
 * Plain data component carrying a price and an identifier string.
 */
using UnityEngine;

public class CoinInfo : MonoBehaviour
{
    public int Price;
    public string Id;
}
