/*
 * Tags an object with a CollectableType value set in the Inspector.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class CollectableRandom : MonoBehaviour
    {
        public CollectableType collectableType;
    }
}
