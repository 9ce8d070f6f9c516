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
        // The real rate comes from the unscaled deltaTime, so it holds at any time scale, 0 (the
        // debug overlay's pause) included. At 0.5 scale and 60 fps it is 1 / (1/60) = 60.
        accum += 1f / Time.unscaledDeltaTime;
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
