/*
 * Waits the configured number of frames after Start, then registers this object's StreetController
 * with the PathController singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(StreetController))]
public class StreetAddToPath : MonoBehaviour
{
    public int frame;

    IEnumerator Start()
    {
        // A frame value of 0 or less registers without waiting any frames.
        for (int i = 0; i < frame; ++i)
        {
            yield return null;
        }

        PathController.Instance.AddToPath(
            GetComponent<StreetController>());
    }
}
