/*
 * Wraps a character object so callers can recolor its meshes and drive its Animator through named
 * triggers. Component references are looked up the first time a property is read, then cached, and
 * each setter can replace the cached value. PlayMove sets the "random" integer before firing
 * "isMoved", so the animator sees the chosen variant when the trigger arrives.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class CharacterController : MonoBehaviour, IBusRushCharacterType
    {
        [SerializeField] private CharacterType m_characterType;

        private CharacterCustomizationLite m_characterCustomization;
        private Follower _follower;
        private Animator _animator;
        private Rigidbody _rigidbody;
        private Collider _collider;
        private MeshRenderer[] _meshRenderer;

        public CharacterType characterType => m_characterType;
        /// <summary>
        /// Each lazy getter searches only while its cached field compares equal to null. With
        /// Unity's overloaded == this includes a destroyed component, so a later read searches
        /// again.
        /// </summary>
        public CharacterCustomizationLite characterCustomization { get => m_characterCustomization == null ? m_characterCustomization = GetComponentInChildren<CharacterCustomizationLite>() : m_characterCustomization; set => m_characterCustomization = value; }
        public Follower follower { get => _follower == null ? _follower = GetComponent<Follower>() : _follower; set => _follower = value; }
        Animator animator { get => _animator == null ? _animator = GetComponentInChildren<Animator>() : _animator; set => _animator = value; }
        public Rigidbody rigidbody { get => _rigidbody == null ? _rigidbody = GetComponent<Rigidbody>() : _rigidbody; set => _rigidbody = value; }
        public Collider collider { get => _collider == null ? _collider = GetComponentInChildren<Collider>() : _collider; set => _collider = value; }
        public MeshRenderer[] meshRenderer { get => _meshRenderer == null ? _meshRenderer = GetComponentsInChildren<MeshRenderer>() : _meshRenderer; set => _meshRenderer = value; }

        public void SetMaterialColor(Color color)
        {
            for (int i = meshRenderer.Length - 1; i >= 0; i--)
            {
                // Renderer.materials hands back this renderer's own material instances, so the
                // color lands on those copies and not on a shared material asset.
                var materials = meshRenderer[i].materials;
                for (int j = materials.Length - 1; j >= 0; j--)
                {
                    materials[j].color = color;
                }
            }
        }

        public void PlayGrabbed()
        {
            animator.SetTrigger("grabbed");
        }

        public void PlayMove(int anim = -1)
        {
            if (anim == -1)
            {
                // The integer overload of Random.Range excludes its maximum, so the default picks
                // variant 0, 1 or 2.
                animator.SetInteger("random", Random.Range(0, 3));
            }
            else
            {
                animator.SetInteger("random", anim);
            }

            // The trigger is fired after the integer is written, so the transition it starts reads
            // the new variant.
            animator.SetTrigger("isMoved");
        }

        public void Dead()
        {
            animator.SetTrigger("dead");
        }
    }
}
