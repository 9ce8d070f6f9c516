/*
 * Keeps a blob shadow under a pivot. Awake caches the child renderer's shared material and its
 * "_color" value, and Start unparents the object so it moves in world space. Each LateUpdate casts
 * a ray down from the pivot, up to m_maxHeight and against m_groundMask. On a hit it lays the
 * shadow on the surface, growing it and fading it with height. A null pivot makes the shadow
 * destroy itself, and OnDestroy restores the original alpha.
 */
using UnityEngine;

namespace BR {
    public class CharacterShadow : MonoBehaviour {
        [SerializeField]
        private Transform m_pivot;
        [SerializeField]
        private LayerMask m_groundMask;
        [SerializeField]
        private float m_maxHeight = 5f;
        [SerializeField]
        private float m_alphaFactor = 0.1f;
        [SerializeField]
        private float m_scaleFactor = 0.1f;
        [SerializeField]
        private float m_originalAlpha = 0.2f;
        [SerializeField]
        private float m_frameRate = 0.2f;
        [SerializeField]
        private Vector3 m_originalScale = Vector3.one;
        private Material m_material;
        private int  m_colorParameterHash;
        private Color m_color;
        private float m_lastUpdateTime;

        public Transform pivot {
            get {
                return m_pivot;
            }
            set {
                m_pivot = value;
            }
        }

        void Awake() {
            // sharedMaterial is the material asset itself, so alpha changes affect every renderer
            // using it, which is why OnDestroy resets it.
            m_material = GetComponentInChildren<MeshRenderer>().sharedMaterial;
            m_colorParameterHash = Shader.PropertyToID("_color");
            m_color = m_material.GetColor(m_colorParameterHash);
        }

        void Start() {
            transform.parent = null;
        }

        void OnDestroy() {
            m_color.a = m_originalAlpha;
            m_material.SetColor(m_colorParameterHash, m_color);
        }

        void LateUpdate() {
            if (m_pivot != null) {
                m_lastUpdateTime = Time.time;
                RaycastHit hit;
                // With no ground within range, the shadow keeps its last position, scale and
                // alpha.
                if (Physics.Raycast(new Ray(pivot.position, -Vector3.up), out hit, m_maxHeight, m_groundMask)) {
                    // For example, a max height of 5 and a hit 2.5 below give 0.5, so scale is
                    // original × 1.05 and alpha is 0.2 × 0.95 = 0.19.
                    float normalizedDistance = (hit.distance / m_maxHeight);
                    // The shadow's forward axis is pointed into the surface along the reversed
                    // normal.
                    transform.rotation = Quaternion.LookRotation(-hit.normal);
                    transform.position = hit.point;
                    transform.localScale = m_originalScale * (1f + normalizedDistance * m_scaleFactor);
                    m_color.a = m_originalAlpha * (1f - normalizedDistance * m_alphaFactor);
                    m_material.SetColor(m_colorParameterHash, m_color);
                }
            } else {
                Destroy(gameObject);
            }
        }
    }
}
