using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;

/// <summary>
/// Unity main thread dispatcher.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour {

  // Singleton

  private static UnityMainThreadDispatcher _instance = null;

  /// <summary>
  /// When no instance is cached, this searches the scene and returns null if none is found.
  /// </summary>
  public static UnityMainThreadDispatcher Instance {
    get {
      if (_instance == null) {
        _instance = FindObjectOfType<UnityMainThreadDispatcher>();
      }
      return _instance;
    }
  }

  //Kee track of the MainThread, normally started from Unity's main thread
  static Thread mainThread = Thread.CurrentThread;


  void Awake() {
  	DontDestroyOnLoad(gameObject);
  }

  // Slightly less trashy Queue of actions instead of Lists with stupid for loops
  static readonly Queue<Action> _executionQueue = new Queue<Action>();
  
  /// <summary>
  /// Runs everything queued so far each frame. The lock stays held while the actions run, so other
  /// threads calling Enqueue wait until the whole queue has run.
  /// </summary>
  public void Update() {
  	lock(_executionQueue) {
      while (_executionQueue.Count > 0)
      	{
      	_executionQueue.Dequeue()();
      	
      }
    }
  }

  /// <summary>
  /// Locks the queue and adds the Action to the queue
  /// </summary>
  /// <param name="action">Action to be executed</param>
  public void Enqueue(Action action)
  {
    // If you are already on the main thread, just invoke the action
    if (Thread.CurrentThread == mainThread) {
      // On the main thread the action runs at once, before Enqueue returns, rather than on the
      // next Update.
      action();
      return;
    }

  	lock (_executionQueue) {
    

          _executionQueue.Enqueue(action);

    }
  }
}
