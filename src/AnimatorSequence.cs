/*
 * Plays a list of steps one after another on a host MonoBehaviour's coroutines. Each step either
 * plays a named clip on an Animation or calls a named parameterless method by reflection, and may
 * then call a named callback method. A second list holds asynchronous steps, each tagged with the
 * index of a main step; when the main loop reaches that index, it starts the tagged step alongside
 * and does not wait for it. Steps are added through the Add methods, which build entries with the
 * Create helpers. StartSequence must run before StopSequence, because it stores the host that
 * StopSequence uses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

[Serializable]
public class AnimatorSequence
{
    /// <summary>
    /// Main steps, run in list order; each one is awaited before the next begins.
    /// </summary>
    [SerializeField]
    private List<ObjectSequence> m_listObjectSequence;
    /// <summary>
    /// Steps started alongside the main ones; each entry's ordenAnimation is the main-step index at
    /// which it starts.
    /// </summary>
    [SerializeField]
    private List<ObjectSequence> m_listObjectSequenceAsynchronous;

    private Coroutine m_coroutine;
    /// <summary>
    /// Host set by StartSequence; every coroutine of the sequence runs on it, including nested
    /// clips and asynchronous steps.
    /// </summary>
    private MonoBehaviour m_monoBehaviour;

    public void StartSequence(MonoBehaviour GUI)
    {
        m_monoBehaviour = GUI;
        m_coroutine = GUI.StartCoroutine(SequenceCoroutine());

    }

    public void StopSequence()
    {
        // Only the outer loop stops; a clip or asynchronous step it already started is a separate
        // coroutine on the host and keeps running.
        m_monoBehaviour.StopCoroutine(m_coroutine);
    }

    /// <summary>
    /// The clip name goes into methodToCallName, the same field a reflection step uses for its
    /// method name.
    /// </summary>
    protected ObjectSequence CreateAnimation(Animation animation, string nameAnimation, Component classComponentCallBack, string nameMethodCallBack)
    {
        return new ObjectSequence()
        {
            typeAnimation = TypeAnimation.animation,
            animation = animation,
            methodToCallName = nameAnimation,
            callbackComponent = classComponentCallBack,
            methodCallback = nameMethodCallBack

        };
    }

    /// <summary>
    /// targetComponent serves both as the object the method is looked up on and as the instance it
    /// is invoked on.
    /// </summary>
    protected ObjectSequence CreateAnimationReflection(Component classComponent, string nameMethod, Component classComponentCallBack, string nameMethodCallBack)
    {
        return new ObjectSequence()
        {
            typeAnimation = TypeAnimation.method,
            targetComponent = classComponent,
            methodToCallName = nameMethod,
            callbackComponent = classComponentCallBack,
            methodCallback = nameMethodCallBack

        };
    }

    public void AddAnimation(Animation animation, string nameAnimation)
    {
        AddAnimation(animation, nameAnimation, null, string.Empty);
    }

    public void AddAnimation(Animation animation, string nameAnimation, Component classComponentCallBack, string nameMethodCallBack)
    {
        m_listObjectSequence.Add(CreateAnimation(animation, nameAnimation, classComponentCallBack, nameMethodCallBack));
    }

    public void AddAnimReflection(Component classComponent, string nameMethod)
    {
        AddAnimReflection(classComponent, nameMethod, null, null);
    }
    public void AddAnimReflection(Component classComponent, string nameMethod, Component classComponentCallBack, string nameMethodCallBack)
    {
        m_listObjectSequence.Add(CreateAnimationReflection(classComponent, nameMethod, classComponentCallBack, nameMethodCallBack));
    }

    public void AddAnimationAsychronous(Animation animation, string nameAnimation, int index)
    {
        AddAnimationAsychronous(animation, nameAnimation, null, string.Empty, index);
    }

    public void AddAnimationAsychronous(Animation animation, string nameAnimation, Component classComponentCallBack, string nameMethodCallBack, int index)
    {
        // An asynchronous step can only attach to a main step that already exists, so main steps
        // must be added first; with three main steps, index 2 is accepted and index 3 logs the
        // error.
        if (index < m_listObjectSequence.Count)
        {
            ObjectSequence objAnimationAsychronous = null;

            // Finds the entry already tagged with this index (the last one if there are several),
            // which is then replaced, so this path keeps one asynchronous step per index.
            for (int i = 0; i < m_listObjectSequenceAsynchronous.Count; i++)
            {
                ObjectSequence m_animationAsychronous = m_listObjectSequenceAsynchronous[i];
                if (m_animationAsychronous.ordenAnimation == index)
                {
                    objAnimationAsychronous = m_animationAsychronous;
                }
            }

            if (objAnimationAsychronous != null)
            {
                m_listObjectSequenceAsynchronous.Remove(objAnimationAsychronous);
            }

            objAnimationAsychronous = CreateAnimation(animation, nameAnimation, classComponentCallBack, nameMethodCallBack);
            objAnimationAsychronous.ordenAnimation = index;
            m_listObjectSequenceAsynchronous.Add(objAnimationAsychronous);
        }
        else
        {
            Debug.LogError("Error agregar la animacion Asychronous, nombre Animation: " + nameAnimation + ". La cantidad de animaciones es menor a la candidad de animaciones Asychronous");
        }
    }

    public void AddAnimReflectionAsychronous(Component classComponent, string nameMethod, int index)
    {
        AddAnimReflectionAsychronous(classComponent, nameMethod, null, null, index);
    }

    /// <summary>
    /// Same index check and replacement as the clip variant above, but it builds a reflection step.
    /// </summary>
    public void AddAnimReflectionAsychronous(Component classComponent, string nameMethod, Component classComponentCallBack, string nameMethodCallBack, int index)
    {
        if (index < m_listObjectSequence.Count)
        {
            ObjectSequence objAnimationAsychronous = null;

            for (int i = 0; i < m_listObjectSequenceAsynchronous.Count; i++)
            {
                ObjectSequence m_animationAsychronous = m_listObjectSequenceAsynchronous[i];
                if (m_animationAsychronous.ordenAnimation == index)
                {
                    objAnimationAsychronous = m_animationAsychronous;
                }
            }

            if (objAnimationAsychronous != null)
            {
                m_listObjectSequenceAsynchronous.Remove(objAnimationAsychronous);
            }

            objAnimationAsychronous = CreateAnimationReflection(classComponent, nameMethod, classComponentCallBack, nameMethodCallBack);
            objAnimationAsychronous.ordenAnimation = index;
            m_listObjectSequenceAsynchronous.Add(objAnimationAsychronous);
        }
        else
        {
            Debug.LogError("Error agregar la animacion Asychronous, nombre metodo: " + nameMethod + " . La cantidad de animaciones es menor a la candidad de animaciones Asychronous");
        }
    }

    /// <summary>
    /// Empties both lists, since the main Add methods only append and the asynchronous ones only
    /// replace by index.
    /// </summary>
    public void ClearObjects()
    {
        m_listObjectSequence.Clear();
        m_listObjectSequenceAsynchronous.Clear();
    }

    IEnumerator SequenceCoroutine()
    {
        // Count is read on each pass, so steps appended while the sequence runs are still reached.
        for (int i = 0; i < m_listObjectSequence.Count; i++)
        {
            // Asynchronous steps tagged with i start just before step i itself, so they begin
            // together.
            CheckStartCoroutineAsynchronous(i);

            // The clip's enumerator runs as a nested coroutine, so the loop waits until that Play
            // routine ends. For a method step the return value is yielded: a returned Coroutine or
            // YieldInstruction is waited on, and a null return holds the loop for one frame.
            if (m_listObjectSequence[i].typeAnimation == TypeAnimation.animation)
                yield return m_monoBehaviour.StartCoroutine(m_listObjectSequence[i].animation.Play(m_listObjectSequence[i].methodToCallName, false, null));
            else
                if (m_listObjectSequence[i].typeAnimation == TypeAnimation.method)
                yield return InvokeMethod(m_listObjectSequence[i].targetComponent, m_listObjectSequence[i].methodToCallName, new Type[0], m_listObjectSequence[i].targetComponent);

            // The callback runs after the step has finished and is not waited on; its return value
            // is discarded.
            if (m_listObjectSequence[i].callbackComponent != null)
            {
                InvokeMethod(m_listObjectSequence[i].callbackComponent, m_listObjectSequence[i].methodCallback, new Type[0], m_listObjectSequence[i].callbackComponent);
            }
        }
    }

    /// <summary>
    /// Starts every asynchronous step tagged with the given main index, passing its position in the
    /// list rather than the entry itself.
    /// </summary>
    void CheckStartCoroutineAsynchronous(int currentAnimation)
    {
        for (int i = 0; i < m_listObjectSequenceAsynchronous.Count; i++)
        {
            if (m_listObjectSequenceAsynchronous[i].ordenAnimation == currentAnimation)
            {
                m_monoBehaviour.StartCoroutine(SequenceAsynchronous(i));
            }
        }
    }

    /// <summary>
    /// Reads the entry by position when it runs and mirrors one main-loop step: wait for the clip
    /// or method, then call the callback.
    /// </summary>
    IEnumerator SequenceAsynchronous(int index)
    {
        if (m_listObjectSequenceAsynchronous[index].typeAnimation == TypeAnimation.animation)
            yield return m_monoBehaviour.StartCoroutine(m_listObjectSequenceAsynchronous[index].animation.Play(m_listObjectSequenceAsynchronous[index].methodToCallName, false, null));
        else
            if (m_listObjectSequenceAsynchronous[index].typeAnimation == TypeAnimation.method)
            yield return InvokeMethod(m_listObjectSequenceAsynchronous[index].targetComponent, m_listObjectSequenceAsynchronous[index].methodToCallName, new Type[0], m_listObjectSequenceAsynchronous[index].targetComponent);

        if (m_listObjectSequenceAsynchronous[index].callbackComponent != null)
        {
            InvokeMethod(m_listObjectSequenceAsynchronous[index].callbackComponent, m_listObjectSequenceAsynchronous[index].methodCallback, new Type[0], m_listObjectSequenceAsynchronous[index].callbackComponent);
        }
    }

    /// <summary>
    /// Looks up the method by name and parameter types on classComponent's type through
    /// UnityEventBase.GetValidMethodInfo, then invokes it on targetComponent with the given
    /// arguments; the sequence passes an empty type array, so only parameterless methods match.
    /// </summary>
    public System.Object InvokeMethod(UnityEngine.Object classComponent, string nameMethod, Type[] arg, System.Object targetComponent, params System.Object[] parameter)
    {
        MethodInfo methodToCall = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(classComponent, nameMethod, arg);
        return methodToCall.Invoke(targetComponent, parameter);
    }

    /// <summary>
    /// One step: typeAnimation selects whether animation and methodToCallName play a clip, or
    /// targetComponent and methodToCallName name a method; callbackComponent and methodCallback
    /// name the optional follow-up call.
    /// </summary>
    [Serializable]
    public class ObjectSequence
    {
        /// <summary>
        /// Main-step index, read only for entries in the asynchronous list.
        /// </summary>
        [SerializeField]
        private int m_ordenAnimation;
        [SerializeField]
        private TypeAnimation m_typeAnimation;
        [SerializeField]
        private UnityEngine.Object m_targetComponent;
        [SerializeField]
        private string m_methodToCallName;
        [SerializeField]
        private Animation m_animation;
        [SerializeField]
        private UnityEngine.Object m_callbackComponent;
        [SerializeField]
        private string m_methodCallback;

        public int ordenAnimation { get { return m_ordenAnimation; } set { m_ordenAnimation = value; } }
        public TypeAnimation typeAnimation { get { return m_typeAnimation; } set { m_typeAnimation = value; } }
        public UnityEngine.Object targetComponent { get { return m_targetComponent; } set { m_targetComponent = value; } }
        public string methodToCallName { get { return m_methodToCallName; } set { m_methodToCallName = value; } }
        public Animation animation { get { return m_animation; } set { m_animation = value; } }
        public UnityEngine.Object callbackComponent { get { return m_callbackComponent; } set { m_callbackComponent = value; } }
        public string methodCallback { get { return m_methodCallback; } set { m_methodCallback = value; } }
    }

    /// <summary>
    /// Chooses which fields of ObjectSequence a step uses when it is played.
    /// </summary>
    public enum TypeAnimation
    {
        animation,
        method
    }
}
