// Stand-in for UnityEngine.RuntimeAnimatorController, AnimatorOverrideController and Avatar (Unity engine): the controller asset as data (clips, declared parameters and layers, the base layer's default state and transitions).
namespace UnityEngine
{
    /// <summary>
    /// An animator controller asset. Besides Unity's animationClips, the stand-in holds what the editor's controller
    /// declares and an Animator reads at run time: <see cref="parameters"/> and <see cref="layerNames"/> (not Unity API;
    /// set by the host program or a test that builds the asset).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] m_clips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips
        {
            get => m_clips;
            set => m_clips = value ?? new AnimationClip[0];
        }

        /// <summary>Not Unity API: the parameters the controller declares, with their defaults.</summary>
        public AnimatorControllerParameter[] parameters { get; set; }

        /// <summary>Not Unity API: the layer names in order (none: a single "Base Layer").</summary>
        public string[] layerNames { get; set; }

        /// <summary>Not Unity API: the state the base layer starts in (none: no state until Play).</summary>
        public string defaultState { get; set; }

        /// <summary>Not Unity API: the base layer's transitions, tried in order.</summary>
        public AnimatorTransition[] transitions { get; set; }

        internal virtual AnimatorControllerParameter[] DeclaredParameters => parameters;
        internal virtual string[] DeclaredLayers => layerNames;
        internal virtual string DeclaredDefaultState => defaultState;
        internal virtual AnimatorTransition[] DeclaredTransitions => transitions;
    }

    /// <summary>
    /// Not Unity API: a transition of a controller's base layer, from a state (null: any state) to another, taken at once
    /// when its trigger is set (which it consumes) or, without a trigger, once the state's clip has played to its end.
    /// </summary>
    public class AnimatorTransition
    {
        public string from;
        public string trigger;
        public string to;
    }

    /// <summary>A controller that reuses another's states, parameters and layers.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        /// <summary>The controller whose states and parameters this one uses.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public override AnimationClip[] animationClips
        {
            get => base.animationClips.Length > 0 || runtimeAnimatorController == null ? base.animationClips : runtimeAnimatorController.animationClips;
            set => base.animationClips = value;
        }

        internal override AnimatorControllerParameter[] DeclaredParameters => parameters ?? runtimeAnimatorController?.DeclaredParameters;
        internal override string[] DeclaredLayers => layerNames ?? runtimeAnimatorController?.DeclaredLayers;
        internal override string DeclaredDefaultState => defaultState ?? runtimeAnimatorController?.DeclaredDefaultState;
        internal override AnimatorTransition[] DeclaredTransitions => transitions ?? runtimeAnimatorController?.DeclaredTransitions;
    }

    /// <summary>A rig description asset; only referenced.</summary>
    public class Avatar : Object { }
}
