/*
 * Adds nothing to ChanceObjectSpawner; all of its behaviour comes from that base.
 */
using UnityEngine;
using BR.Store;

public class CollectableSpawner : ChanceObjectSpawner
{
}
