/*
 * A serializable int UnityEvent, so ScrollSnapToGrid can expose its selection callback in the
 * Inspector.
 */
using UnityEngine.Events;
using System;

[Serializable]
public class OnSnapEndEvent : UnityEvent<int> { }
