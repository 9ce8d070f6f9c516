/*
 * Turns a collected power-up into boomerang projectiles. Initialize stores the remaining time and
 * maps the bus upgrade level to two counts: how many obstacles each projectile may break and how
 * many lanes get a projectile. When the collectable event arrives, the handler takes the
 * projectile prefab from the NonAttachableCollectable. It asks BoomerangActionLines for spawn
 * positions at the character's current distance and instantiates one projectile at each.
 * BoomerangMovement reads the static m_time and m_obstacles when each projectile starts, so
 * Initialize has to run before the pickup for its values to apply.
 */
using System.Collections.Generic;
using BR.Store;
using UnityEngine;

public class BoomerangHandler : PowerupHandler, IPowerUp
{
    [Header("Projectile Settings")]
    BoomerangActionLines m_linesHandler;   

    List<Vector3> linesPos;

    /// <summary>
    /// This field is static so each projectile can read it as its lifetime; all handler instances
    /// share it.
    /// </summary>
    public static float m_time = 0;

    BusUpgradeProduct m_Upgrade;

    ObstacleModule parentModule;

    private bool m_isActive;

    public static int m_obstacles;
    int m_lines;

    GameObject m_projectilePrefab;

    int m_debugObstacles = 2;
    int m_debugLines = 3;

    #region Properties

    public CollectableType powerUpType
    {
        get { return CollectableType.PowerPunch; }
    }

    public bool isActive
    {
        get { return m_isActive; }
    }

    public float time
    {
        get { return m_time; }
    }

    #endregion

    #region MonoBehaviour Methods

    protected override void Awake()
    {
        base.Awake();

        collectableEventId = BusEvent.CollectableEvents.PowerPunch;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region Public Methods

    public void Initialize(BusUpgradeProduct upgrade, float timeRemain)
    {
        m_time = timeRemain;
        m_Upgrade = upgrade;

        CheckUpgradeLevel();
    }

 

    /// <summary>
    /// Level 0 gives 1 obstacle on 1 lane, and levels 1 and 2 raise the obstacle count to 2 and 3.
    /// Levels 3 to 5 keep 3 obstacles while the lanes grow from 2 to 4. Any other level matches no
    /// case and leaves both values as they were, which is 0 until they are first set.
    /// </summary>
    void CheckUpgradeLevel()
    {
        switch (m_Upgrade.currentLevel)
        {
            case 0:
                m_obstacles = 1;
                m_lines = 1;
       
                break;

            case 1:
                m_obstacles = 2;
                m_lines = 1;

                break;

            case 2:
                m_obstacles = 3;
                m_lines = 1;

                break;

            case 3:
                m_obstacles = 3;
                m_lines = 2;

                break;

            case 4:
                m_obstacles = 3;
                m_lines = 3;

                break;

            case 5:
                m_obstacles = 3;
                m_lines = 4;

                break;

        }  

    }

    void InstantiateProjectiles()
    {
        //calculate the lanes availables
        StreetController street = PathController.Instance.GetStreetAt(GameRules.current.character.currentDistance);
        
        m_linesHandler = new BoomerangActionLines(street,
                                                  GameRules.current.character.currentDistance,
                                                  m_lines);

        linesPos = m_linesHandler.SetActionLines();

        //Spawn the projectiles
        for (int i = 0; i < linesPos.Count; i++  )
        {
          GameObject tuktuk =  Instantiate(m_projectilePrefab, null);
            tuktuk.transform.position = linesPos[i];
        }     
    }    

    #endregion

    #region Private Methods     

    protected override void OnCollectableEvent(Collectable collectable)
    {
        base.OnCollectableEvent(collectable);

        parentModule = collectable.GetComponentInParent<ObstacleModule>();

            NonAttachableCollectable instance = collectable as NonAttachableCollectable;
            m_projectilePrefab = instance.Prefab;

            InstantiateProjectiles();           

        Destroy(collectable.gameObject);
    }

    #endregion
}
