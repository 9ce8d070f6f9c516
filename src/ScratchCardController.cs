/*
 * Clicking the object picks a random Prizes entry; the int Range excludes Prizes.Length.
 */
using UnityEngine;

public class ScratchCardController : MonoBehaviour
{
	public string[] Prizes;

	void Start()
	{
	
	}

	void Update()
	{
	
	}

	void OnMouseDown()
	{
		int numerogrande = Random.Range(0, Prizes.Length);

		string Premio = Prizes[numerogrande];
	}
}
