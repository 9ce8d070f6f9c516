/*
 * Base spawn-script condition. It accepts every script; subclasses override ConditionComplies to
 * add a rule.
 */
using UnityEngine;

public class SpawnScriptCondition : MonoBehaviour {

        #region PUBLIC METHODS

        public virtual bool ConditionComplies(SpawnScript aSpawnScript)
        {
            return true;
        }

        #endregion

}
