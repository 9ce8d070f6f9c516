using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Denotes the current module that the app is running.
/// </summary>
public class SceneDirector : MonoBehaviour {
	
	//Define Singleton

	private int currentScene = 0;
	private string nextScene = "sceneAds";

	/// <summary>
	/// Scene names listed by index; currentScene picks from this list, so index 0 is "sceneZero".
	/// </summary>
	ArrayList firstScenesOrder = new ArrayList ();

    private static SceneDirector _instance = null;
	
	/// <summary>
	/// Returns true if an instance has been created.
	/// </summary>
	/// <returns><c>true</c>, if exists, <c>false</c> otherwise.</returns>
	public static bool Exists()
	{
		return _instance != null;
	}
	
	/// <summary>
	/// Instance of the SceneDirector object that coordinates
	/// moving between Programs or Formation within the app.
	/// </summary>
	public static SceneDirector Instance()
	{
		
		if (!Exists())
		{
			throw new Exception ("SceneDirector could not find the SceneDirector object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
		}
		
		return _instance;
	}
	
	/// <summary>
	/// Unity's Awake Function is called when the script is first instantiated.
	/// But we are not using dynamic instantiation here. The script is expected
	/// to be part of the Scene when the application loads.
	/// </summary>
	void Awake()
	{
		// Only the first instance registers, fills the scene list and survives scene loads. A
		// later copy is never made the instance.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
			Initialize ();
		}
	}

	/// <summary>
	/// The order matters, because positions 0 to 3 are the indices that currentScene selects.
	/// </summary>
	void Initialize (){
		firstScenesOrder.Add ("sceneZero");
		firstScenesOrder.Add("sceneAds");
		firstScenesOrder.Add("testAds");
		firstScenesOrder.Add ("Main");
	}
	
	/// <summary>
	/// Clears the singleton so Exists returns false once the director is gone.
	/// </summary>
	void OnDestroy() {
		if (_instance == this)
			_instance = null;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Starts an asynchronous load of the scene at currentScene and yields once, without waiting
	/// for the load to finish.
	/// </summary>
	public IEnumerator ThisWillBeExecutedOnTheMainThread()
	{
		SceneManager.LoadSceneAsync ((string) firstScenesOrder [currentScene]);
		yield return null;
	}
	
	
}
