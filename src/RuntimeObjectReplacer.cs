/*
 * Replaces a target object with a randomly chosen prefab, either at a chosen lifecycle moment or
 * on an explicit ReplaceObject call. The candidates are the prefab array followed by names looked
 * up through the game's prefab list. The new object copies the target's position, rotation,
 * parent, layer, tag and, optionally, scale. When the target is this object, the new object takes
 * over its children, and the target can then be destroyed. Each call first destroys the instance
 * made by the previous call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class RuntimeObjectReplacer : MonoBehaviour
{
    private enum ReplaceCallback
    {
        /// <summary>
        /// WaitForCall means no automatic replacement; FirstUpdate and FirstFixedUpdate switch to
        /// it after firing.
        /// </summary>
        Awake, Start, Enable, FirstUpdate, FirstFixedUpdate, WaitForCall
    }

    [SerializeField]
    private bool m_DestroyGo = true;
    [SerializeField]
    private bool m_keepScale = true;
    [SerializeField]
    private Transform m_ParentToReplace;
    [SerializeField]
    private GameObject m_GoToReplace;
    [SerializeField]
    private ReplaceCallback m_replaceOn;
    [SerializeField]
    private GameObject[] m_prefabs;
    [SerializeField]
    private string[] m_prefabNames;

    private GameObject m_RandomObjectInstance;

	private void Awake()
    {
        if (m_replaceOn == ReplaceCallback.Awake)
            ReplaceObject();
    }
    private void Start()
    {
        if (m_replaceOn == ReplaceCallback.Start)
            ReplaceObject();
    }
    private void OnEnable()
    {
        if (m_replaceOn == ReplaceCallback.Enable)
            ReplaceObject();
    }
    /// <summary>
    /// FirstUpdate and FirstFixedUpdate replace only once, on the first call of their callback.
    /// </summary>
    private void Update()
    {
        if (m_replaceOn == ReplaceCallback.FirstUpdate)
        {
            m_replaceOn = ReplaceCallback.WaitForCall;
            ReplaceObject();
        }
    }
    private void FixedUpdate()
    {
        if (m_replaceOn == ReplaceCallback.FirstFixedUpdate)
        {
            m_replaceOn = ReplaceCallback.WaitForCall;
            ReplaceObject();
        }
    }

    public void ReplaceObject()
    {
        // By default the target is this GameObject, and the parent, kept for later calls, is the
        // target's current parent.
        if (m_GoToReplace == null)
            m_GoToReplace = gameObject;
        if (m_ParentToReplace == null)
            m_ParentToReplace = m_GoToReplace.transform.parent;

        if (m_RandomObjectInstance != null)
            Destroy(m_RandomObjectInstance);

        m_RandomObjectInstance = null;

        int prefabLen = m_prefabs.Length;
        int prefabNameLen = m_prefabNames.Length;
        if (prefabLen + prefabNameLen > 0)
        {
            // One index spans both lists. With 2 prefabs and 3 names, ids 0 and 1 are direct
            // prefabs, and id 3 maps to name index 1.
            int id = UnityEngine.Random.Range(0, prefabLen + prefabNameLen);
            if (id < prefabLen)
            {
                m_RandomObjectInstance = m_prefabs[id];
            }
            else
            {
                var prefabList = GameRules.current.prefabList;
                // If the list is missing or the name resolves to nothing, nothing is created and
                // the target is kept.
                if (prefabList != null)
                {
                    m_RandomObjectInstance = prefabList.GetPrefabByName(m_prefabNames[id - prefabLen]);
                }
            }

            if (m_RandomObjectInstance != null)
            {
                // m_RandomObjectInstance held the prefab up to here; from now on it holds the
                // spawned copy, which the next call destroys.
                m_RandomObjectInstance = Instantiate(m_RandomObjectInstance, m_GoToReplace.transform.position, m_GoToReplace.transform.rotation);
                m_RandomObjectInstance.transform.parent = m_ParentToReplace;
                m_RandomObjectInstance.layer = m_GoToReplace.layer;
                m_RandomObjectInstance.tag = m_GoToReplace.tag;
                if (m_keepScale)
                    m_RandomObjectInstance.transform.localScale = m_GoToReplace.transform.localScale;

                //Move childs from parent object
                if (m_GoToReplace.transform == transform)
                {
                    // The children are copied into a list first, because reparenting them while
                    // looping over the transform would change the collection being walked. Moving
                    // them first also lets them outlive this object's destruction.
                    var children = new List<Transform>();
                    foreach (Transform child in m_GoToReplace.transform)
                    {
                        children.Add(child);
                    }
                    foreach (Transform child in children)
                    {
                        child.parent = m_RandomObjectInstance.transform;
                    }
                }

                // Removes the original object once it has been swapped.
                if (m_DestroyGo)
                    Destroy(m_GoToReplace);
            }
        }
    }
}
