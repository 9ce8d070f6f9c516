/*
 * Lays a blob shadow sprite on the ground under an object, and does so only at quality level 0
 * with an object tagged "Main Light" present. Start picks a child named Pivot or the object
 * itself, instantiates the shadow prefab as a child and picks where the bounds come from. Each
 * LateUpdate refreshes the bounds, turns the shadow to the light's horizontal heading, raycasts
 * down to place it and sets its alpha from height. When no ground is found, the shadow stays at
 * its last spot and fades out.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class BlobShadowController : MonoBehaviour
    {
        [SerializeField]
        GameObject shadowPrefab;

        Transform _shadowTransform;
        Transform _pivot;
        Transform _lightTransform;

        SpriteRenderer _spriteRenderer;
        Collider _collider;
        MeshRenderer _meshRenderer;

        public Bounds _bounds;

        Vector3 direction;
        Vector3 _lastPosition;

        [SerializeField]
        private bool enabled = false;

        [SerializeField]
        LayerMask shadowMask;

        [SerializeField]
        bool useCustomBoundsSize;

        [SerializeField]
        bool useMeshBoundsSize;

        [SerializeField]
        float maxDistance = 5f;

        private void Start()
        {
            // At any quality level other than 0 the shadow is turned off before anything is
            // created; LateUpdate tests the flag first, so it never reaches the unset transforms.
            if( QualitySettings.GetQualityLevel() != 0)
            {
                enabled = false;
                return;
            }
            
            // Only direct children are searched, and if several are named Pivot the last one wins.
            foreach(Transform tf in transform)
            {
                if (tf.name == "Pivot")
                {
                    _pivot = tf;
                }
            }

            if(_pivot == null)
            {
                _pivot = transform;
            }

            GameObject lights = GameObject.FindGameObjectWithTag("Main Light");

            if (lights)
                _lightTransform = lights.transform;
            else
                enabled = false;

            if(enabled)
            {
                _shadowTransform = Object.Instantiate(shadowPrefab).transform;
                _shadowTransform.gameObject.AddComponent<SetRenderQueue>();
                _shadowTransform.parent = transform;
                _shadowTransform.localScale = Vector3.one;

                direction = _lightTransform.forward;
                direction.y = 0;
                _shadowTransform.rotation = Quaternion.LookRotation(direction);

                _shadowTransform.localPosition = Vector3.right * 0.155f;

                _spriteRenderer = _shadowTransform.GetComponentInChildren<SpriteRenderer>();

                // Bounds come from one of three sources: the serialized _bounds size recentred on
                // this object, the pivot's first MeshRenderer, or its first Collider. If the
                // chosen renderer or collider is missing, both references stay null and LateUpdate
                // skips all work.
                if (!useCustomBoundsSize)
                {
                    if (useMeshBoundsSize)
                    {
                        _meshRenderer = _pivot.GetComponentInChildren<MeshRenderer>();
                        if (_meshRenderer != null)
                        {
                            _bounds = _meshRenderer.bounds;
                        }
                    }
                    else
                    {
                        _collider = _pivot.GetComponentInChildren<Collider>();
                        if (_collider != null)
                        {
                            _bounds = _collider.bounds;
                        }
                    }
                }
                else
                {
                    _bounds = new Bounds(transform.position, _bounds.size);
                }
            }
        }

        void LateUpdate()
        {
            if (!enabled)
                return;

            // Custom bounds never set _collider or _meshRenderer, so they are checked on their own
            // and keep their size while the center follows this object.
            if (useCustomBoundsSize || _collider != null || _meshRenderer != null)
            {
                if (useCustomBoundsSize)
                {
                    _bounds.center = transform.position;
                }
                else if(useMeshBoundsSize)
                {
                    _bounds = _meshRenderer.bounds;
                }
                else
                {
                    _bounds = _collider.bounds;
                }
                
                direction = _lightTransform.forward;
                direction.y = 0;
                _shadowTransform.rotation = Quaternion.LookRotation(direction);
                
                Debug.DrawRay(_bounds.center + Vector3.up, Vector3.down * (maxDistance + 1), Color.blue);
                RaycastHit hit;

                // The ray starts one unit above the bounds center and is maxDistance + 1 long, so
                // it finds ground up to maxDistance below the center.
                if (Physics.Raycast(_bounds.center + Vector3.up, Vector3.down, out hit, maxDistance + 1, shadowMask))
                {
                    // The shadow sits 0.01 above the hit and is pushed along the flattened light
                    // direction by the bounds bottom's height above the ground. With the bottom 2
                    // units up and a horizontal light component of length 0.7, it shifts 1.4
                    // units.
                    _shadowTransform.position = hit.point + Vector3.up * 0.01f + direction * (_bounds.min.y - hit.point.y);
                    _lastPosition = _shadowTransform.position;
                    // A second ray checks that there is also ground under the shifted spot; its
                    // start height and reach grow with _bounds.size.z.
                    if (Physics.Raycast(_shadowTransform.position + Vector3.up * _bounds.size.z * 2, Vector3.down, out hit, maxDistance + _bounds.size.z * 2.1f, shadowMask))
                    {
                        Vector3 newScale = new Vector3(_bounds.size.z, _bounds.size.y, 1);
                        _shadowTransform.GetChild(0).localScale = newScale;

                        Color newColor = _spriteRenderer.color;
                        // Alpha falls with the pivot's height above the hit, and Lerp clamps the
                        // factor. With maxDistance 5, a pivot on the ground gives 0.6, a pivot 2.5
                        // up gives 0.3, and 5 or more gives 0.
                        newColor.a = Mathf.Lerp(0.6f, 0, (_pivot.position.y - hit.point.y) / maxDistance);

                        _spriteRenderer.color = newColor;
                    }
                    else
                    {
                        // With no ground under the shifted spot, the shadow keeps its last landing
                        // spot and loses 2 alpha per second, so a full 0.6 is gone in 0.3 seconds.
                        _shadowTransform.position = _lastPosition;
                        if (_spriteRenderer.color.a > 0)
                        {
                            Color newColor = _spriteRenderer.color;
                            newColor.a -= Time.deltaTime * 2;
                            _spriteRenderer.color = newColor;
                        }
                    }
                }
                else
                {
                    _shadowTransform.position = _lastPosition;
                    if (_spriteRenderer.color.a > 0)
                    {
                        Color newColor = _spriteRenderer.color;
                        newColor.a -= Time.deltaTime * 2;
                        _spriteRenderer.color = newColor;
                    }
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireCube(_bounds.center, _bounds.size);
        }
    }
}
