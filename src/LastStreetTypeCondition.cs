/*
 * Decides whether a spawn script may be used, based on the type of the street that was spawned
 * last. It is false when no street has been spawned yet.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using BusRush;


public class LastStreetTypeCondition : SpawnScriptCondition
{
    #region PUBLIC VARIABLES

    [SerializeField]
    public EnviromentType enviromentTypeMask;

    #endregion 

    #region PUBLIC METHODS   

     public override bool ConditionComplies (SpawnScript aSpawnScript)
    {
        // The null check comes first, so a script with no last street returns false before the
        // street's environment type is read.
        return aSpawnScript.lastStreet != null && this.enviromentTypeMask.Contains(aSpawnScript.lastStreet.enviromentType);
    }

    #endregion

}
