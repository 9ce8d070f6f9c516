using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FPS : MonoBehaviour
{
    private Text text;
    private int frames;
    private float timeLeft;
    private float accum;
    private float updateInternal = 0.5f;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        // Dividing the time scale by the scaled deltaTime gives the real rate. At 0.5 scale and 60
        // fps, 0.5 / (0.5/60) = 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        if (timeLeft <= 0.0)
        {
            text.text = "FPS: " + Mathf.Round(accum / frames);
            timeLeft = updateInternal;
            accum = 0.0f;
            frames = 0;
        }
    }
}
