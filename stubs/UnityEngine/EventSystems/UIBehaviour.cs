// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the MonoBehaviour base of UI components, with its overridable messages.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of UI components: the engine calls these protected virtual messages by name.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        // Sent by the layout and animation systems, which don't run here.
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnDidApplyAnimationProperties() { }

        /// <summary>Active in the hierarchy and enabled.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
