// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the MonoBehaviour base of UI components, with its overridable messages.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of UI components: the engine calls these protected virtual messages by name.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        // Sent by the layout system; with no layout here, nothing sends them.
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        /// <summary>Active in the hierarchy and enabled.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;

        /// <summary>True once the component has been destroyed.</summary>
        public bool IsDestroyed() => this == null;
    }
}
