/*
 * Places a module of obstacles onto a street and holds its serialized settings: id, environment,
 * flip chance, game-mode flags and jetpack interaction. Initialize puts the module at the street's
 * origin and rolls one flip decision for the whole module. It then mirrors the obstacles about the
 * street's middle and lets each one align itself. AdjustToStreet realigns obstacles without any
 * flipping.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObstacleModule : MonoBehaviour
{
  [SerializeField]
  protected string m_obstacleModuleId;

  [SerializeField]
  protected EnviromentType m_enviromentType;

  [SerializeField]
  [Range(0, 1)]
  protected float m_flipChance;

  [SerializeField]
  [BitMask(typeof(GameModeFlags))]
  private GameModeFlags m_gameModeFlags;

  [SerializeField]
  private JetpackInteraction m_jetpackInteraction;


  public string obstacleModuleId {
    get { return m_obstacleModuleId; }
    set { m_obstacleModuleId = value; }
  }

  public EnviromentType enviromentType {
    get { return m_enviromentType; }
    set { m_enviromentType = value; }
  }

  public GameModeFlags gameModeFlags {
    get { return m_gameModeFlags; }
    set { m_gameModeFlags = value; }
  }

  public JetpackInteraction jetpackInteraction {
    get { return m_jetpackInteraction; }
    set { m_jetpackInteraction = value; }
  }


  /// <summary>
  /// Only direct children that have an ObstacleController are adjusted, position first, then
  /// rotation.
  /// </summary>
  public void AdjustToStreet(StreetController str) {
    foreach (Transform t in transform) {
      ObstacleController obstacle = t.GetComponent<ObstacleController>();
      if (obstacle != null) {
        obstacle.AdjustPositionToModulePosition(str);
        obstacle.AdjustRotationToModulePosition(str);
      }
    }
  }

  public void Initialize(StreetController str) {
    transform.parent = str.transform;
    transform.localRotation = Quaternion.identity;
    transform.localPosition = Vector3.zero;

    // A single roll is shared by every obstacle, so all the obstacles that can flip do so
    // together.
    bool flip = Random.value <= m_flipChance;

    foreach (Transform t in transform) {
      ObstacleController obstacle = t.GetComponent<ObstacleController>();
      if (obstacle != null) {
        if (flip && !obstacle.ignoreFlip) {
          // Mirrors x about middleX as 2*middleX - x; for example, middleX 1 and x 3 give -1.
          // modulePosition is mirrored the same way so that AdjustToModulePos uses the flipped
          // value.
          obstacle.transform.localPosition = new Vector3(str.middleX * 2.0f - obstacle.transform.localPosition.x, obstacle.transform.localPosition.y, obstacle.transform.localPosition.z);
          obstacle.modulePosition = new Vector3(str.middleX * 2.0f - obstacle.modulePosition.x, obstacle.modulePosition.y, obstacle.modulePosition.z);

          if (obstacle.flipScale) {
            // Negating x scale mirrors the obstacle's shape as well as its position.
            obstacle.transform.localScale = new Vector3(obstacle.transform.localScale.x * -1.0f, obstacle.transform.localScale.y, obstacle.transform.localScale.z);
          }
        }

        obstacle.AdjustToModulePos(str);
      }
    }
  }

  /// <summary>
  /// Unity calls this when the component is added or reset in the editor. An existing id is kept;
  /// an empty one gets this instance's hash code.
  /// </summary>
  private void Reset() {
    m_enviromentType = new EnviromentType();
    m_flipChance = 0.5f;

    if (string.IsNullOrEmpty(m_obstacleModuleId)) {
      m_obstacleModuleId = GetHashCode().ToString();
    }
  }
}
