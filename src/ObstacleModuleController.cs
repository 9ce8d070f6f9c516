/*
 * Identifies an obstacle module by its module and street type ids, and tracks the Spawnable
 * components beneath it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleModuleController : MonoBehaviour {
    [SerializeField]
    protected string m_obstacleModuleId;
    [SerializeField]
    protected string m_streetTypeId;

    protected Transform             m_checkTransform;
    [SerializeField]
    protected List<Spawnable>       m_spawnables;
    
    public string obstacleModuleId
    {
        get
        {
            return m_obstacleModuleId;
        }
        set
        {
            m_obstacleModuleId = value;
        }
    }

    public string streetTypeId
    {
        get
        {
            return m_streetTypeId;
        }
        set
        {
            m_streetTypeId = value;
        }
    }

    public List<Spawnable> Spawnables
    {
        get
        {
            return m_spawnables;
        }
        set
        {
            m_spawnables = value;
        }
    }

    // Use this for initialization
    void Start () {
        m_checkTransform = FindObjectOfType<BusRushCharacter>().transform;
        // Rebuilds the list from all Spawnable children, inactive ones included, replacing
        // whatever was serialized or set through Spawnables.
        m_spawnables = new List<Spawnable>(GetComponentsInChildren<Spawnable>(true));
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void Despawn()
    {
        // Destroys the module's whole GameObject together with its children.
        Destroy(gameObject);
    }
}
