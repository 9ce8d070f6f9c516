/*
 * Turns the object toward the main camera every frame; if no camera is tagged main at Start, the
 * component removes itself.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    [SerializeField]
    private Transform m_target;
    
    private void Start()
    {
        if (Camera.main != null)
        {
            m_target = Camera.main.transform;
        }
        else
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
    }
	
	void Update ()
    {
        if(m_target == null)
        {
            return;
        }
	    transform.LookAt(m_target.position);
	}
}
