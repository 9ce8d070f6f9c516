/*
 * Writes the distance value, truncated to an integer, into this object's Text once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceTraveledLabel : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = ((int)GameRules.current.distanceValue).ToString();
    }
}
