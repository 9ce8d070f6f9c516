using UnityEngine;

/// <summary>
/// Empty behaviour with no logic.
/// </summary>
public class SpringVapor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
