/*
 * Accepts a spawn script only once the basic tutorial has been completed up to the configured
 * phase.
 */
using System;
using UnityEngine;

public class TutorialCompletedCondition : SpawnScriptCondition
{

    #region Serialized variables

    [SerializeField]
    private TutorialPhase m_tutorialPhase;

    #endregion

    public override bool ConditionComplies(SpawnScript aSpawnScript)
    {
        // CompareTo returns zero or more when the last completed phase equals the configured phase
        // or comes after it in order.
        return Configuration.lastCompletedBasicTutorialPhase.CompareTo(m_tutorialPhase) >= 0;
    }

}
