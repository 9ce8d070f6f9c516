/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using Diagnostics = System.Diagnostics;

public class Objective : MonoBehaviour
{
}
