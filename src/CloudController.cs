using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns cloudNumber sprite children spread across a field 2*length wide, scrolls them along local
/// X, and recycles each one at the far edge.
/// </summary>
public class CloudController : MonoBehaviour
{
    /// <summary>	
    /// Sets the amount of clouds that appear.	
    /// </summary>	
    public int cloudNumber = 8;
    /// <summary>	
    /// Values below one will create smaller sprites and above one will increase their scale.	
    /// </summary>	
    public float minScale = 0.5f;
    /// <summary>	
    /// Values below one will create smaller sprites and above one will increase their scale.	
    /// </summary>	
    public float maxScale = 2.0f;
    /// <summary>	
    /// Changes the aspect of the sprites, allowing for further variable scaling.	
    /// </summary>	
    public float minAspectFactor = 1.0f;
    /// <summary>	
    /// Changes the aspect of the sprites, allowing for further variable scaling.	
    /// </summary>	
    public float maxAspectFactor = 1.8f;
    /// <summary>	
    /// Controls the speed. "-" sign for moving backwards.	
    /// </summary>	
    public float maxSpeed = 0.2f;
    public bool canFlipV;
    /// <summary>	
    /// Control whether the sprites can be flipped in the H axis.	
    /// </summary>	
    public bool canFlipH = true;
    /// <summary>	
    /// Sprite color. If you add a RGBA object here it will act as a multiplier.	
    /// </summary>	
    public Color spriteColor = Color.white;
    /// <summary>	
    /// Changes the alpha making the sprite more or less transparent.	
    /// </summary>	
    public float minAlpha = 0.8f;
    /// <summary>	
    /// Changes the alpha making the sprite more or less transparent.	
    /// </summary>	
    public float maxAlpha = 1f;
    /// <summary>	
    /// Controls the length of the cloud field, as if they were in an inverted tube.	
    /// </summary>	
    public float length = 25;
    /// <summary>	
    /// Controls the height of the cloud field. Pretty self explanatory.	
    /// </summary>	
    public float height = 12;
    /// <summary>	
    /// Placeholder for any sprites you want to use.	
    /// </summary>	
    public Sprite[] cloudSprites;

    public float globalScale = 1.0f;
    public float zoomTime = 2.0f;
    public float zoomFactor = 1.5f;

    SpriteRenderer[] _activeClouds;
    float[] _activeCloudSpeeds;

    Vector2 cameraBounds;

    float _rand;
    public float _curr;

    public Vector3 moveDirection;
    bool _zooming = false;

    private void Awake()
    {
        Camera camera = GetComponentInParent<Camera>();

        // Half-extents of the orthographic view; Update compares cloud bounds against these
        // values.
        cameraBounds = new Vector2(camera.orthographicSize * camera.aspect,camera.orthographicSize);

        _activeClouds = new SpriteRenderer[cloudNumber];
        _activeCloudSpeeds = new float[cloudNumber];

        _rand = 13160.4f;
        _curr = UnityEngine.Random.Range(0f, 65535f);
        // Clouds start one per slot so they spread evenly; e.g. length 25 with 8 clouds gives
        // slots 6.25 wide.
        float widthStep = (length * 2.0f) / (float)cloudNumber;

        for (int i = 0; i < cloudNumber; i++)
        {
            GameObject cloud = new GameObject();
            cloud.layer = gameObject.layer;
            cloud.transform.parent = this.transform;
            cloud.transform.rotation = Quaternion.identity;
            _activeClouds[i] = cloud.AddComponent<SpriteRenderer>();
            // cloudSprites must not be empty, otherwise Range(0,0) returns 0 and indexing the
            // empty array throws.
            _activeClouds[i].sprite = cloudSprites[UnityEngine.Random.Range(0, cloudSprites.Length)];

            Vector3 pos = new Vector3();
            // With positive speed clouds enter from -length; otherwise they are laid out mirrored
            // from +length.
            if (maxSpeed > 0)
                pos.x = (-length) + i * widthStep + widthStep * 0.5f * UnityEngine.Random.value;
            else
                pos.x = length - i * widthStep - widthStep * 0.5f * UnityEngine.Random.value;

            pos.y = Mathf.PerlinNoise(_rand, (i * _rand) + _curr) * height;
            if (UnityEngine.Random.value > 0.5f)
                pos.y *= -1.0f;
            pos.z = 0.0f;
            _activeClouds[i].transform.localPosition = pos;

            // _curr moves forward on every call, so each cloud samples a fresh point of the noise.
            float scale = Mathf.Lerp(minScale, maxScale, Mathf.PerlinNoise(_rand, (_curr += UnityEngine.Random.value) * i));

            Vector3 localScale = Vector3.one * scale;
            // Speed is proportional to size, so bigger clouds drift faster; e.g. scale 1 with
            // maxScale 2 moves at half of maxSpeed.
            _activeCloudSpeeds[i] = maxSpeed * (scale / maxScale);
            localScale.x *= UnityEngine.Random.Range(minAspectFactor, maxAspectFactor);
            if (canFlipH && UnityEngine.Random.value > 0.5f)
                localScale.x *= -1.0f;
            if (canFlipV && UnityEngine.Random.value > 0.5f)
                localScale.y *= -1.0f;

            // Scale is applied a second time here, so the initial size grows with scale squared;
            // recycled clouds use globalScale instead.
            _activeClouds[i].transform.localScale = localScale * scale;
            // spriteColor is a struct field, so only its alpha changes before it is copied into
            // each renderer.
            spriteColor.a = UnityEngine.Random.Range(minAlpha, maxAlpha);
            _activeClouds[i].color = spriteColor;
        }
    }

    /// <summary>
    /// Interpolates each cloud's scale from what it has now to scale/globalScale times that, over
    /// the given time, then stores the new globalScale.
    /// </summary>
    IEnumerator ZoomCoroutine(float scale, float time)
    {
        _zooming = true;

        float currentFactor = 1f;
        float elapsed = 0f;
        float percent = 0f;
        // Scale is taken relative to the current globalScale; e.g. going from 1.5 to 1 multiplies
        // sizes by about 0.67.
        float targetScale = scale/globalScale;

        List<Vector3> actualScale = new List<Vector3>();

        foreach (var item in _activeClouds)
        {
            actualScale.Add(item.transform.localScale);
        }

        while (percent < 1f)
        {
            // Time 0 or less jumps straight to the target scale.
            percent = time > 0f ? elapsed / time : 1f;

            currentFactor = Mathf.Lerp(1f, targetScale, percent);
            for (int i = 0; i < _activeClouds.Length; i++)
            {
                _activeClouds[i].transform.localScale = actualScale[i] * currentFactor;
            }

            yield return null;
            // elapsed is added after the yield, so the first frame applies factor 1 and the last
            // frame lands on percent >= 1 or beyond.
            elapsed += Time.deltaTime;
        }

        actualScale = null;
        globalScale = scale;
        _zooming = false;
    }

    public void Zoom(float scale, float time)
    {
        // Concurrent zooms are not blocked; each one snapshots the scales that exist when it
        // starts.
        StartCoroutine(ZoomCoroutine(scale, time));
    }

    private void Update()
    {
        for (int i = 0; i < _activeClouds.Length; i++)
        {
            // With positive maxSpeed a cloud whose left edge passes the camera's half-width, or whose
            // bottom passes its half-height, is respawned; negative maxSpeed mirrors this.
            if ((maxSpeed > 0 && ((_activeClouds[i].bounds.min.x > cameraBounds.x || _activeClouds[i].bounds.min.y > cameraBounds.y)))
                || (maxSpeed < 0 && ((_activeClouds[i].bounds.max.x < -cameraBounds.x || _activeClouds[i].bounds.max.y < -cameraBounds.y))))
            {
                _activeClouds[i].sprite = cloudSprites[UnityEngine.Random.Range(0, cloudSprites.Length)];

                var scale = Mathf.Lerp(minScale, maxScale, Mathf.PerlinNoise(_rand, _curr += UnityEngine.Random.value));

                Vector3 localScale = Vector3.one * scale;
                _activeCloudSpeeds[i] = maxSpeed * (scale / maxScale);
                localScale.x *= UnityEngine.Random.Range(minAspectFactor, maxAspectFactor);
                if (canFlipH && UnityEngine.Random.value > 0.5f)
                    localScale.x *= -1.0f;
                if (canFlipV && UnityEngine.Random.value > 0.5f)
                    localScale.y *= -1.0f;

                // Recycled clouds are scaled by globalScale so they match the current zoom.
                _activeClouds[i].transform.localScale = localScale * globalScale;
                spriteColor.a = UnityEngine.Random.Range(minAlpha, maxAlpha);
                _activeClouds[i].color = spriteColor;
                Vector3 pos = new Vector3();
                if (maxSpeed > 0)
                    pos.x = (-length);
                else
                    pos.x = length;
                pos.y = _activeClouds[i].transform.localPosition.y;
                pos.z = 0.0f;
                _activeClouds[i].transform.localPosition = pos;
                pos = _activeClouds[i].transform.position;
                // Moving back by the bounds' half-diagonal along the world right axis puts the
                // cloud fully off the entry edge before it reappears.
                pos -= transform.right * Mathf.Sign(maxSpeed) * _activeClouds[i].bounds.extents.magnitude;
                _activeClouds[i].transform.position = pos;
            }
            else
            {
                // Drift happens in local space, so the parent's rotation sets the visible
                // direction.
                _activeClouds[i].transform.localPosition += Vector3.right * _activeCloudSpeeds[i] * Time.deltaTime;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the field as 2*length by 2*height in this object's space.
        Matrix4x4 boxTransform = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.matrix = boxTransform;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(length * 2f, height * 2f, 1));
    }
}
