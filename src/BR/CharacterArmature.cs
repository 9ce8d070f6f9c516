/*
 * Drives a Unity Animator for a runner character by turning gameplay calls into animator parameter
 * writes or direct state plays. These calls cover crashes, jumps, lane switches, intros,
 * end-of-run poses and skate moves. Parameter names come from the inspector and are hashed once in
 * Awake into static fields that every instance shares, so the other members expect Awake to have
 * run on at least one instance first. The Animator is found lazily on the same GameObject.
 * OnAnimatorMove caches root-motion velocity. CopyFromAnimationState and
 * RebindAnimatorBonesPreservingState snapshot parameter values and write them back, either between
 * two characters or across a rebind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BR
{
    //This component is updating animator character bone params
    public class CharacterArmature : MonoBehaviour
    {
        /// <summary>
        /// Pairs a lookup key with a transform, so GetBodyPartRoot can find a bone by matching the
        /// key against keyName.
        /// </summary>
        [Serializable]
        public class ArmatureKeyRoot
        {
            [SerializeField]
            public string keyName;
            [SerializeField]
            public Transform root;
        }

        /// <summary>
        /// Filled on first use by the animator getter, or replaced through its setter.
        /// </summary>
        private Animator m_animator;
        /// <summary>
        /// Root-motion displacement of the last animator frame divided by that frame's time, so it
        /// is a per-second velocity rather than a distance.
        /// </summary>
        private Vector3 m_animationDeltaPosition;

        /// <summary>
        /// Searched in order by GetBodyPartRoot, which has no null check, so this array must be
        /// assigned in the inspector before that call.
        /// </summary>
        [SerializeField]
        private ArmatureKeyRoot[] m_bodyBones;

        /// <summary>
        /// Each string below is a parameter name in the Animator Controller and is hashed in Awake;
        /// a name the controller lacks yields a hash that matches no parameter.
        /// </summary>
        [Header("Animator Properties")]
        [SerializeField]
        private string forwardVelocityProperty;
        [SerializeField]
        private string strafeVelocityProperty;
        [SerializeField]
        private string strafeVelocityNormalizedProperty;
        [SerializeField]
        private string verticalVelocityProperty;
        [SerializeField]
        private string verticalPoseProperty;
        [SerializeField]
        private string groundedProperty;

        [SerializeField]
        private string crashProperty;

        [SerializeField]
        private string introTypeProperty;
        [SerializeField]
        private string animationIdProperty;

        [SerializeField]
        private string laneSwitchProperty;

        /// <summary>
        /// Int parameter used as a mode: 0 clears it, 1 is the record pose and 2 is the sad pose
        /// (see the Play/Stop methods).
        /// </summary>
        [SerializeField]
        private string gameOverProperty;

        [SerializeField]
        private string sideCrashProperty;
        [SerializeField]
        private string forwardCrashProperty;

        [SerializeField]
        private string balanceTiltProperty;
        [SerializeField]
        private string balanceProperty;

        /// <summary>
        /// PlayDoubleRewardAnimation sets the start bool and fires the trigger together.
        /// </summary>
        [SerializeField]
        private string doubleRewardProperty;
        [SerializeField]
        private string doubleRewardStartProperty;

        [SerializeField]
        private string missionCompletedProperty;

        [SerializeField]
        private string jetpackStateProperty;
        [SerializeField]
        private string stunnedProperty;

        [SerializeField]
        private string multiplayerPositionProperty;

        [Header("Skate Animator Properties")]

        [SerializeField]
        private string jumpSkateProperty;
        [SerializeField]
        private string EnterRampProperty;
        [SerializeField]
        private string CurrentLaneProperty;
        [SerializeField]
        private string LastLaneProperty;
        [SerializeField]
        private string skateFistProperty;
        [SerializeField]
        private string FistIdProperty;
        [SerializeField]
        private string CustomJumpProperty;
        [SerializeField]
        private string SkateIntroProperty;

        /// <summary>
        /// Static, so all instances share one set of hashes taken from the inspector strings of
        /// whichever instance ran Awake first.
        /// </summary>
        private static int m_forwardVelocityHash;
        private static int m_strafeVelocityHash;
        private static int m_strafeVelocityNormalizedHash;
        private static int m_verticalVelocityHash;
        private static int m_verticalPoseHash;
        private static int m_groundedHash;
        private static int m_crashHash;
        private static int m_introTypeHash;
        private static int m_animationIdHash;
        private static int m_laneSwitchHash;
        private static int m_gameOverHash;
        private static int m_sideCrashHash;
        private static int m_forwardCrashHash;
        private static int m_balanceTiltHash;
        private static int m_balanceHash;
        private static int m_doubleRewardHash;
        private static int m_doubleRewardStartHash;
        private static int m_missionCompletedHash;
        private static int m_jetpackStateHash;
        private static int m_stunnedHash;
        private static int m_multiplayerPositionHash;
        private static int m_jumpSkateHash;
        private static int m_enterRampHash;
        private static int m_currentLaneHash;
        private static int m_lastLaneHash;
        private static int m_skateFistHash;
        private static int m_fistIdHash;
        private static int m_customJumpHash;
        private static int m_skateIntroHash;

        /// <summary>
        /// Exclusive upper bound for SetRandomJump: a value of 3 gives ids 0, 1 or 2.
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        private int m_randomJumpCount;
        /// <summary>
        /// Inclusive lower bound for SetRandomLaneSwitch; m_randomLaneSwitchMax is the exclusive
        /// upper bound, so min 3 and max 6 give 3, 4 or 5.
        /// </summary>
        [SerializeField]
        private int m_randomLaneSwitchMin;
        [SerializeField]
        private int m_randomLaneSwitchMax;

        /// <summary>
        /// SetRandomSlide draws from 1 up to but not including this value, so 4 gives 1, 2 or 3,
        /// and 2 always gives 1.
        /// </summary>
        [SerializeField]
        private int m_randomSlideCount;

        /// <summary>
        /// Not serialized, so it must be set through maxLaneSwitchVelocity before
        /// movementLocalVelocity is assigned, because it is the divisor for the normalized strafe
        /// value.
        /// </summary>
        private float m_maxLaneSwitchVelocity;

        /// <summary>
        /// Exclusive upper bounds for SetSkateRandomJump and SetSkateRandomFist; both draws start
        /// at 0.
        /// </summary>
        [Header("Skate Settings")]
        [SerializeField]
        private int m_randomSkateJump;
        [SerializeField]
        private int m_randomSkateCrouch;
        [SerializeField]
        private int m_randomSkateFist;

        /// <summary>
        /// Last values handed to the velocity and ground setters, returned by their getters.
        /// </summary>
        private Vector3 m_movementLocalVelocity;
        private Vector3 m_turnLocalVelocity;
        private float m_groundState;

        /// <summary>
        /// Held from EndIntroAnimation until OnIntroAnimationEnded runs it once.
        /// </summary>
        private System.Action m_introEndCallback;

        //Cache hashing for prop faster animator
        private static bool m_setHashesFlag = false;

        /// <summary>
        /// Looks up the Animator on this GameObject only while none is cached; the setter can point
        /// this armature at another Animator.
        /// </summary>
        public Animator animator
        {
            get
            {
                if (m_animator == null)
                    m_animator = GetComponent<Animator>();
                return m_animator;
            }
            set
            {
                m_animator = value;
            }
        }

        /// <summary>
        /// Read-only view of the velocity computed in OnAnimatorMove.
        /// </summary>
        public Vector3 animationDeltaPosition
        {
            get
            {
                return m_animationDeltaPosition;
            }
        }

        public int randomLaneSwitchMin
        {
            get
            {
                return m_randomLaneSwitchMin;
            }
            set
            {
                m_randomLaneSwitchMin = value;
            }
        }

        public int randomLaneSwitchMax
        {
            get
            {
                return m_randomLaneSwitchMax;
            }
            set
            {
                m_randomLaneSwitchMax = value;
            }
        }

        public float maxLaneSwitchVelocity
        {
            get
            {
                return m_maxLaneSwitchVelocity;
            }
            set
            {
                m_maxLaneSwitchVelocity = value;
            }
        }

        /// <summary>
        /// The setter feeds the animator from the velocity: z goes to forward velocity and x to
        /// strafe velocity, both damped over 0.1 s. |x / maxLaneSwitchVelocity| goes to normalized
        /// strafe, and y goes to vertical velocity without damping. A damped SetFloat moves the
        /// stored value only part of the way toward the target on each call, so this must be
        /// assigned every frame for forward and strafe to settle. Each inequality check skips the
        /// write once the stored value already matches. Example: with max 10 and x = -5, normalized
        /// strafe is 0.5.
        /// </summary>
        public virtual Vector3 movementLocalVelocity
        {
            get
            {
                return m_movementLocalVelocity;
            }
            set
            {
                m_movementLocalVelocity = value;
                if (value.z != animator.GetFloat(m_forwardVelocityHash))
                {
                    animator.SetFloat(m_forwardVelocityHash, value.z, 0.1f, Time.deltaTime);
                }
                if (value.x != animator.GetFloat(m_strafeVelocityHash))
                {
                    animator.SetFloat(m_strafeVelocityHash, value.x, 0.1f, Time.deltaTime);
                }

                float strafeVal = Mathf.Abs(value.x / maxLaneSwitchVelocity);
                if (strafeVal != animator.GetFloat(m_strafeVelocityNormalizedHash))
                {
                    animator.SetFloat(m_strafeVelocityNormalizedHash, strafeVal);
                }

                if (value.y != animator.GetFloat(m_verticalVelocityHash))
                {
                    animator.SetFloat(m_verticalVelocityHash, value.y);
                }
            }
        }

        /// <summary>
        /// Only stores the value; no animator parameter is touched.
        /// </summary>
        public virtual Vector3 turnLocalVelocity
        {
            get
            {
                return m_turnLocalVelocity;
            }
            set
            {
                if (value != m_turnLocalVelocity)
                {
                    m_turnLocalVelocity = value;
                }
            }
        }

        /// <summary>
        /// Writes the grounded float only when the value changes, so repeated assignments of the
        /// same state cost one comparison.
        /// </summary>
        public virtual float groundState
        {
            get
            {
                return m_groundState;
            }
            set
            {
                if (value != m_groundState)
                {
                    m_groundState = value;
                    animator.SetFloat(m_groundedHash, value);
                }
            }
        }

        /// <summary>
        /// No local copy: reads and writes go straight to the animator float.
        /// </summary>
        public virtual float verticalPose
        {
            get
            {
                return animator.GetFloat(m_verticalPoseHash);
            }
            set
            {
                animator.SetFloat(m_verticalPoseHash, value);
            }
        }

        /// <summary>
        /// Shared int parameter that the random jump, lane switch and slide pickers all write, so
        /// the last picker called decides the value.
        /// </summary>
        public int animationId
        {
            get
            {
                return animator.GetInteger(m_animationIdHash);
            }
            set
            {
                animator.SetInteger(m_animationIdHash, value);
            }
        }

        /// <summary>
        /// BeginIntroAnimation sets this to 1 and EndIntroAnimation sets it back to 0.
        /// </summary>
        protected int introType
        {
            get
            {
                return animator.GetInteger(m_introTypeHash);
            }
            set
            {
                animator.SetInteger(m_introTypeHash, value);
            }
        }

        /// <summary>
        /// Written by SetSkateRandomJump with a random id.
        /// </summary>
        protected int skateJumpId
        {
            get
            {
                return animator.GetInteger(m_jumpSkateHash);
            }
            set
            {
                animator.SetInteger(m_jumpSkateHash, value);
            }
        }

        /// <summary>
        /// Bool parameter read and written directly on the animator.
        /// </summary>
        public bool SkateFist
        {
            get
            {
                return animator.GetBool(m_skateFistHash);
            }
            set
            {
                animator.SetBool(m_skateFistHash, value);
            }
        }

        /// <summary>
        /// Written by SetSkateRandomFist with a random id.
        /// </summary>
        protected int SkateFistId
        {
            get
            {
                return animator.GetInteger(m_fistIdHash);
            }
            set
            {
                animator.SetInteger(m_fistIdHash, value);
            }
        }

        /// <summary>
        /// Write-only: assigning true fires the trigger, and assigning false does nothing, because
        /// there is no trigger reset here.
        /// </summary>
        public bool CustomJump
        {
            set
            {
                if (value)
                {
                    animator.SetTrigger(m_customJumpHash);
                }
            }
        }

        /// <summary>
        /// The static flag lets only the first instance to wake compute the hashes; later instances
        /// keep those hashes even if their inspector strings differ.
        /// </summary>
        void Awake()
        {
            if (!m_setHashesFlag)
            {
                m_forwardVelocityHash = Animator.StringToHash(forwardVelocityProperty);
                m_strafeVelocityHash = Animator.StringToHash(strafeVelocityProperty);
                m_strafeVelocityNormalizedHash = Animator.StringToHash(strafeVelocityNormalizedProperty);
                m_verticalVelocityHash = Animator.StringToHash(verticalVelocityProperty);
                m_verticalPoseHash = Animator.StringToHash(verticalPoseProperty);
                m_groundedHash = Animator.StringToHash(groundedProperty);
                m_crashHash = Animator.StringToHash(crashProperty);
                m_introTypeHash = Animator.StringToHash(introTypeProperty);
                m_animationIdHash = Animator.StringToHash(animationIdProperty);
                m_laneSwitchHash = Animator.StringToHash(laneSwitchProperty);
                m_gameOverHash = Animator.StringToHash(gameOverProperty);
                m_sideCrashHash = Animator.StringToHash(sideCrashProperty);
                m_forwardCrashHash = Animator.StringToHash(forwardCrashProperty);
                m_balanceTiltHash = Animator.StringToHash(balanceTiltProperty);
                m_balanceHash = Animator.StringToHash(balanceProperty);
                m_doubleRewardHash = Animator.StringToHash(doubleRewardProperty);
                m_doubleRewardStartHash = Animator.StringToHash(doubleRewardStartProperty);
                m_missionCompletedHash = Animator.StringToHash(missionCompletedProperty);
                m_jetpackStateHash = Animator.StringToHash(jetpackStateProperty);
                m_stunnedHash = Animator.StringToHash(stunnedProperty);
                m_multiplayerPositionHash = Animator.StringToHash(multiplayerPositionProperty);
                m_jumpSkateHash = Animator.StringToHash(jumpSkateProperty);
                m_enterRampHash = Animator.StringToHash(EnterRampProperty);
                m_currentLaneHash = Animator.StringToHash(CurrentLaneProperty);
                m_lastLaneHash = Animator.StringToHash(LastLaneProperty);
                m_skateFistHash = Animator.StringToHash(skateFistProperty);
                m_fistIdHash = Animator.StringToHash(FistIdProperty);
                m_customJumpHash = Animator.StringToHash(CustomJumpProperty);
                m_skateIntroHash = Animator.StringToHash(SkateIntroProperty);
                m_setHashesFlag = true;
            }
        }

        /// <summary>
        /// Empty virtual hook for subclasses.
        /// </summary>
        protected virtual void Start()
        {

        }

        /// <summary>
        /// Because this method exists, Unity passes root motion to the script instead of moving the
        /// transform itself; the displacement is only converted to a velocity. Example: 0.05 units
        /// over a 0.02 s frame gives 2.5 units per second.
        /// </summary>
        protected virtual void OnAnimatorMove()
        {
            m_animationDeltaPosition = animator.deltaPosition / Time.deltaTime;
        }

        /// <summary>
        /// Setting introType to 1 holds the animator in its intro until EndIntroAnimation clears
        /// it.
        /// </summary>
        public virtual void BeginIntroAnimation()
        {
            introType = 1;
        }

        /// <summary>
        /// Stores the callback instead of calling it, because the intro is only finished once
        /// OnIntroAnimationEnded reports it.
        /// </summary>
        public virtual void EndIntroAnimation(System.Action callback)
        {
            introType = 0;
            m_introEndCallback = callback;
        }

        /// <summary>
        /// Runs the stored callback at most once, since it is cleared afterwards. A second call, or
        /// a call before EndIntroAnimation, does nothing.
        /// </summary>
        public virtual void OnIntroAnimationEnded()
        {
            if (m_introEndCallback != null)
                m_introEndCallback();
            m_introEndCallback = null;
        }

        /// <summary>
        /// Scans every entry without stopping early, so with duplicate keys the last match wins. It
        /// returns null when nothing matches, and an entry with a null keyName throws.
        /// </summary>
        public virtual ArmatureKeyRoot GetBodyPartRoot(string bodyPartKey)
        {
            ArmatureKeyRoot root = null;
            foreach (ArmatureKeyRoot key in m_bodyBones)
            {
                if (key.keyName.Equals(bodyPartKey))
                {
                    root = key;
                }
            }
            return root;
        }

        /// <summary>
        /// The base armature has no attachments and always returns null; subclasses override this.
        /// </summary>
        public virtual GameObject GetAttachment(string attachmentId)
        {
            return null;
        }

        /// <summary>
        /// Copies bool, float and int values from the other armature's animator into this one,
        /// matching parameters by name hash. Triggers are not copied, because their type is not
        /// handled, and this animator should have the same parameters for the copies to land.
        /// </summary>
        public void CopyFromAnimationState(CharacterArmature armature)
        {
            AnimatorControllerParameter[] parameters = armature.animator.parameters;

            foreach (AnimatorControllerParameter parameter in parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool)
                    animator.SetBool(parameter.nameHash, armature.animator.GetBool(parameter.nameHash));
                else if (parameter.type == AnimatorControllerParameterType.Float)
                    animator.SetFloat(parameter.nameHash, armature.animator.GetFloat(parameter.nameHash));
                else if (parameter.type == AnimatorControllerParameterType.Int)
                    animator.SetInteger(parameter.nameHash, armature.animator.GetInteger(parameter.nameHash));
            }
        }

        #region Properties

        /// <summary>
        /// The impact floats are written before the trigger, so transitions that fire on the
        /// trigger already see the new side and forward values.
        /// </summary>
        public void Crash(float sideImpact, float forwardImpact)
        {
            animator.SetFloat(m_sideCrashHash, sideImpact);
            animator.SetFloat(m_forwardCrashHash, forwardImpact);
            animator.SetTrigger(m_crashHash);
        }

        /// <summary>
        /// Only zeroes the impact floats; the crash trigger itself is left as is.
        /// </summary>
        public void ResetCrashState()
        {
            animator.SetFloat(m_sideCrashHash, 0);
            animator.SetFloat(m_forwardCrashHash, 0);
        }

        /// <summary>
        /// 2 selects the sad pose on the game-over parameter; StopSadAnimation and
        /// StopRecordAnimation both write 0.
        /// </summary>
        public void PlaySadAnimation()
        {
            animator.SetInteger(m_gameOverHash, 2);
        }

        public void StopSadAnimation()
        {
            animator.SetInteger(m_gameOverHash, 0);
        }

        /// <summary>
        /// 1 selects the record pose on the same game-over parameter as the sad pose, so the two
        /// cannot be active together.
        /// </summary>
        public void PlayRecordAnimation()
        {
            animator.SetInteger(m_gameOverHash, 1);
        }

        public void StopRecordAnimation()
        {
            animator.SetInteger(m_gameOverHash, 0);
        }

        /// <summary>
        /// Sets the start bool and fires the trigger; nothing in this class sets the bool back to
        /// false.
        /// </summary>
        public void PlayDoubleRewardAnimation()
        {
            animator.SetBool(m_doubleRewardStartHash, true);
            animator.SetTrigger(m_doubleRewardHash);
        }

        public void Stun(bool value)
        {
            animator.SetBool(m_stunnedHash, value);
        }

        /// <summary>
        /// This and the buy and mission methods jump straight to a state by name on the base layer,
        /// skipping parameter-driven transitions.
        /// </summary>
        public void PlayMultiplayerIdle()
        {
            animator.Play("MultiplayerIdle");
        }

        public void PlayBuyBootsAnimation()
        {
            animator.Play("buy-boots");
        }

        public void PlayBuyChestAnimation()
        {
            animator.Play("buy-chest");
        }

        public void PlayBuyLegsAnimation()
        {
            animator.Play("buy-legs");
        }

        /// <summary>
        /// The position number is written as-is to an int parameter for the controller to branch
        /// on.
        /// </summary>
        public void PlayMultiplayerPositionAnimation(int position)
        {
            animator.SetInteger(m_multiplayerPositionHash, position);
        }

        public void PlayMissionCompletedAnimation()
        {
            animator.Play("mission-completed-A");
        }

        /// <summary>
        /// Hands the Play call to WaitAndCall with 0.01 and false instead of playing it at once.
        /// </summary>
        public void PlayMultiplayerIdlePreRun()
        {
            this.WaitAndCall(() =>
            {
                animator.Play("MultiplayerIdle_PreRun");
            }, 0.01f, false);
        }

        /// <summary>
        /// Picks from 0 up to but not including m_randomJumpCount and stores it in the shared
        /// animationId.
        /// </summary>
        public void SetRandomJump()
        {
            animationId = UnityEngine.Random.Range(0, m_randomJumpCount);
        }

        /// <summary>
        /// Lower bound inclusive and upper bound exclusive, as with Unity's int Random.Range.
        /// </summary>
        public void SetRandomLaneSwitch()
        {
            animationId = UnityEngine.Random.Range(m_randomLaneSwitchMin, m_randomLaneSwitchMax);
        }

        /// <summary>
        /// Fires the lane-switch trigger; the variant comes from animationId if SetRandomLaneSwitch
        /// ran before.
        /// </summary>
        public void PlayLaneSwitchAnimation()
        {
            animator.SetTrigger(m_laneSwitchHash);
        }

        public void PlayIntroSkateAnimation()
        {
            animator.SetTrigger(m_skateIntroHash);
        }

        public void SetRandomSlide()
        {
            animationId = UnityEngine.Random.Range(1, m_randomSlideCount);
        }

        public void SetJetpackState(int value)
        {
            animator.SetInteger(m_jetpackStateHash, value);
        }

        /// <summary>
        /// Turns balancing on and sets the tilt together; ResetBalanceState only turns the bool off
        /// and leaves the tilt at its last value.
        /// </summary>
        public void Balance(float balanceTilt)
        {
            animator.SetBool(m_balanceHash, true);
            animator.SetFloat(m_balanceTiltHash, balanceTilt);
        }

        public void ResetBalanceState()
        {
            animator.SetBool(m_balanceHash, false);
        }

        public void SetSkateRandomJump()
        {
            skateJumpId = UnityEngine.Random.Range(0, m_randomSkateJump);
        }

        public void SetSkateRandomFist()
        {
            SkateFistId = UnityEngine.Random.Range(0, m_randomSkateFist);
        }

        /// <summary>
        /// The current and last lane ints are written independently, so the caller keeps their
        /// order.
        /// </summary>
        public void SetCurrentLane(int value)
        {
            animator.SetInteger(m_currentLaneHash, value);
        }

        public void SetLastLane(int value)
        {
            animator.SetInteger(m_lastLaneHash, value);
        }

        public void OnEnterRamp()
        {
            animator.SetTrigger(m_enterRampHash);
        }

        #endregion

        /// <summary>
        /// Rebind returns the animator to its defaults and drops runtime parameter values, layer
        /// weights and current states. So this first snapshots every bool, float and int parameter,
        /// plus each layer's weight and current state. After the rebind it writes them back and
        /// restarts each layer in its saved state by short name hash. Triggers are not saved. The
        /// restore loop indexes the saved lists by the post-rebind layer count, so that count must
        /// equal the one before.
        /// </summary>
        public void RebindAnimatorBonesPreservingState()
        {
            List<AnimatorParameterInfo> parameters = new List<AnimatorParameterInfo>();
            //Collect animator parameters
            foreach (AnimatorControllerParameter param in animator.parameters)
            {
                AnimatorParameterInfo info = new AnimatorParameterInfo();
                info.hash = param.nameHash;
                info.type = param.type;

                if (param.type == AnimatorControllerParameterType.Bool)
                    info.b = animator.GetBool(param.nameHash);
                else if (param.type == AnimatorControllerParameterType.Float)
                    info.f = animator.GetFloat(param.nameHash);
                else if (param.type == AnimatorControllerParameterType.Int)
                    info.i = animator.GetInteger(param.nameHash);

                parameters.Add(info);
            }
            //Collect layer weights
            List<float> layerWeights = new List<float>();
            // One state per layer, kept in step with layerWeights so index i refers to the same
            // layer in both lists.
            List<AnimatorStateInfo> layerStates = new List<AnimatorStateInfo>();
            for (var i = 0; i < animator.layerCount; i++)
            {
                layerWeights.Add(animator.GetLayerWeight(i));
                layerStates.Add(animator.GetCurrentAnimatorStateInfo(i));
            }

            animator.Rebind();
            //Reassign animator parameters
            foreach (AnimatorParameterInfo info in parameters)
            {
                if (info.type == AnimatorControllerParameterType.Bool)
                    animator.SetBool(info.hash, info.b);
                else if (info.type == AnimatorControllerParameterType.Float)
                    animator.SetFloat(info.hash, info.f);
                else if (info.type == AnimatorControllerParameterType.Int)
                    animator.SetInteger(info.hash, info.i);
            }
            //Reassign layer weights
            for (var i = 0; i < animator.layerCount; i++)
            {
                animator.SetLayerWeight(i, layerWeights[i]);
                animator.Play(layerStates[i].shortNameHash, i);
            }
        }

        /// <summary>
        /// Snapshot of one parameter: hash and type pick the setter, and only the field matching
        /// the type (i, b or f) holds a value.
        /// </summary>
        public struct AnimatorParameterInfo
        {
            public int hash;
            public AnimatorControllerParameterType type;
            public int i;
            public bool b;
            public float f;
        }
    }
}
