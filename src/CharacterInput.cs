/*
 * Empty MonoBehaviour base that input components such as CharacterAccelerometerInput derive from.
 */
using UnityEngine;




public class CharacterInput : MonoBehaviour {
}
