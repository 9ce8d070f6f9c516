/*
 * At Start, sets the object's world height to 0.01 and its rotation to x 270 and z 0, keeping only
 * the y angle.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class GetOnFloorLevel : MonoBehaviour
    {
        void Start()
        {
            Vector3 position = transform.position;
            position.y = 0.01f;
            transform.position = position;

            Vector3 rotation = transform.rotation.eulerAngles;
            rotation.x = 270;
            rotation.z = 0;
            transform.rotation = Quaternion.Euler(rotation);
        }
    }
}
