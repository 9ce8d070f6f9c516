/*
 * A scene component holding a serialized list of Level references.
 */
using UnityEngine;
using System.Collections.Generic;

public class City : MonoBehaviour
{
    [SerializeField]
    private List<Level> m_levels;
}
