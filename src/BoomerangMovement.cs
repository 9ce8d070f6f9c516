/*
 * Moves a boomerang projectile along the path direction at a multiple of the character's speed,
 * spinning it and holding it at a set height above the floor. For each destructible obstacle it
 * touches, it plays a hit sound, shows the crash effect, leaves a coin spawner in that obstacle's
 * lane and destroys the obstacle. The projectile ends after its allowed number of hits or when the
 * lifetime taken from BoomerangHandler at Start runs out.
 */
using UnityEngine;

public class BoomerangMovement : MonoBehaviour
{
    float m_duration;
    [SerializeField] float m_velocity;


    [SerializeField] CoinSpawnerFlatBoomerang coinSpawner;

    [SerializeField] AudioSource m_audioSourceHitObtacles;

    Rigidbody rb;

    private AudioSource m_audio;

    float m_previousPointHeight;

    [SerializeField]
    GameObject m_boomerangObject;

    [SerializeField] Vector3 m_rotateFactor;

    [SerializeField]
    float m_height = 3f;

    int m_destroyLimit = 1;

    // Use this for initialization
    void Start()
    {
        m_duration = BoomerangHandler.m_time;
        m_destroyLimit = BoomerangHandler.m_obstacles;
        Destroy(gameObject, m_duration);


        rb =  GetComponent<Rigidbody>();

        BusRushCharacter character = GameRules.current.character;

        Vector3 dir = PathController.Instance.GetDirection(character.currentDistance);

        transform.forward = dir;
        // Speed scales with the character: at currentSpeed 10 and m_velocity 1.5 the projectile
        // moves 15 units per second.
        rb.velocity = transform.forward * character.currentSpeed * m_velocity;
        transform.position = new Vector3(transform.position.x, m_height, transform.position.z);

        float rotY = Random.Range(0, 360);
        m_boomerangObject.transform.rotation = Quaternion.Euler(new Vector3(-15,rotY,0));

        m_audio = Instantiate(m_audioSourceHitObtacles.gameObject).GetComponent<AudioSource>();
        m_audio.transform.ResetTransformation();
    }    

    void OnTriggerEnter(Collider col)
    {      
        if (col.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
        {
            ObstacleController obstacle = col.GetComponentInParent<ObstacleController>();
            if(obstacle != null && !obstacle.indestructible)
            {
                PlaySound(m_audioSourceHitObtacles, col.gameObject.transform.position);                
                CrashEffect.instance.Play(col);

                CollisionSpawner(col.gameObject, col.GetComponentInParent<ObstacleModule>().transform);
                Destroy(obstacle.gameObject);

                m_destroyLimit--;
                // The check is for equality, so with a starting limit of 0 it never fires and only
                // the lifetime timer set in Start removes the projectile.
                if(m_destroyLimit == 0)
                {
                    Destroy(gameObject);
                }
            }   
             
        }
    }    

    private void FixedUpdate()
    {
        transform.eulerAngles +=  m_rotateFactor  *2 * Time.fixedDeltaTime;

        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(transform.position + new Vector3(0f, m_height, 0f), -Vector3.up, out hit, 20f, LayerMask.GetMask("Floor")))
        {
            // Height is corrected only when the floor below shifts by more than 1 unit. For
            // example, with m_height 3 and a new floor hit at 1.5 after 0, y becomes 1.5 + 3 + 0.5
            // = 5.
            if (Mathf.Abs(m_previousPointHeight - hit.point.y) > 1f)
            {
                m_previousPointHeight = hit.point.y;
                float y = hit.point.y + m_height +0.5f;
                transform.SetLocalPositionY(y);
            }
        }
    }

    public void PlaySound(AudioSource audioSource, Vector3 pos)
    {
        if (audioSource != null)
        {
            m_audio.enabled = true;
            m_audio.transform.parent = null;
            m_audio.transform.position = pos;
            m_audio.Play();
            // The copy that plays is detached and destroyed after 2 seconds, and a fresh copy is
            // made for the next hit so overlapping hits don't cut each other off.
            Destroy(m_audio.gameObject, 2f);
            m_audio = Instantiate(audioSource.gameObject).GetComponent<AudioSource>();
            m_audio.transform.ResetTransformation();
        }
    }
    private void OnDestroy()
    {
        if (m_audio)
        {
            Destroy(m_audio.gameObject);
        }
    }

    public void CollisionSpawner(GameObject obj, Transform parent)
    {
        float distance = PathController.Instance.GetDistance(obj.transform.position);
        int nearestLane = PathController.Instance.GetNearestLane(distance, obj.transform.position);
        // The coin spawner goes at the centre of the lane nearest the destroyed obstacle, at the
        // same path distance and at the projectile's height minus m_height. It is parented to the
        // obstacle's module.
        Vector3 position = PathController.Instance.GetPositionLaneIndex(distance, nearestLane, true);
        position.y = transform.position.y - m_height;
        GameObject spawner = Instantiate(coinSpawner.gameObject, position, obj.gameObject.transform.rotation, parent);
        spawner.GetComponent<ObstacleController>().modulePosition = spawner.transform.localPosition;
    }
}
