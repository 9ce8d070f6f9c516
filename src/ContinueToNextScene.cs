using UnityEngine.SceneManagement;
using UnityEngine;

public class ContinueToNextScene : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GoNext ()
    {
        // Build index 3; reordering scenes in the build settings changes the target.
        SceneManager.LoadScene(3);
    }
}
