/*
 * Serializable snapshot of one particle, with fields named after Unity's ParticleSystem.Particle
 * properties, including its random seed and 2D and 3D variants.
 */
using System;
using UnityEngine;

[Serializable]
public struct ParticleSerializable
{
    public float angularVelocity;
    public Vector3 angularVelocity3D;
    public float lifetime;
    public Vector3 position;
    public uint randomSeed;
    public float rotation;
    public Vector3 rotation3D;
    public Color32 startColor;
    public float startLifetime;
    public float startSize;
    public Vector3 startSize3D;
    public Vector3 velocity;
}
