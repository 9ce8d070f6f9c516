/*
 * Shows average frames per second, refreshed each second, in this object's TextMesh.
 */
using UnityEngine;

public class FPS3D : MonoBehaviour 
{

	private int count = 0;
	private float elapsed = 0;
	private TextMesh t;

	void Awake() 
	{
		count = 0;
		InvokeRepeating("UpdateText", 1f, 1f);
		t = GetComponent<TextMesh>();
	}

	void UpdateText() 
	{
		// The average is frames counted since the last refresh divided by the seconds they took,
		// e.g. 60 frames over 1.02 s gives "58.82".
		t.text = (count / elapsed).ToString("N2");
		
		count = 0;
		elapsed = 0;
	}

	void Update() 
	{
		count++;
		elapsed += Time.deltaTime;
	}
}
