/*
 * Removes its own component as soon as it wakes, leaving the GameObject intact.
 */
using UnityEngine;

public class InstantiateICloud : MonoBehaviour {
    void Awake() {
        Destroy(this);
    }
}
