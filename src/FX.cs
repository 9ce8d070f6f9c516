/*
 * Pairs a string id with the first effect of a chain.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FX
{
    public string id;
    public Effect effect;
}
