/*
 * Counts landings on objects whose names contain one of the configured strings. It listens for
 * Grounded events and remembers the last ObstacleModule that scored. Repeated landings inside one
 * module add only once until a landing scores in a different module.
 */
using UnityEngine;

public class EnterBalconyObjectiveCounter : ObjectiveCounter
{
    [SerializeField]
    private string[] m_checkStrings = new string[1];

    private ObstacleModule m_lastModule;

    private void Start()
    {
        Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnGrounded);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnGrounded);
    }

    protected bool CheckString(GameObject obj)
    {
        var checkResult = false;
        // A null or empty string array makes every grounding count, with no module tracking.
        if (m_checkStrings == null || m_checkStrings.Length <= 0)
        {
            checkResult = true;
        }
        else
        {
            var module = obj.GetComponentInParent<ObstacleModule>();
            // Objects with no parent ObstacleModule never count, and neither do repeat landings in
            // the module that last scored.
            if (module != null && m_lastModule != module)
            {
                // The loop stops at the first string that matches.
                for (int i = m_checkStrings.Length - 1; i >= 0 && checkResult == false; i--)
                {
                    checkResult = obj.name.Contains(m_checkStrings[i]);
                }
                if (checkResult)
                    m_lastModule = module;
            }
        }
        return checkResult;
    }

    protected void OnGrounded(GameObject obj)
    {
        if (CheckString(obj))
        {
            AddOne();
        }
    }
}
