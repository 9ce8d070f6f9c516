/*
 * Draws a flickering lightning effect between two transforms on a LineRenderer. A configured,
 * inactive component serves as a template, and CreateInstance clones it into an active bolt that
 * plays its sound and fades out. Each TriggerBolt call rebuilds the path into m_segments by
 * repeated midpoint displacement, then copies the newest generation into the line renderer, which
 * empties the list. Update fades the gradient alpha by remaining lifetime, retriggers a fresh bolt
 * every m_boltDuration seconds, and destroys the clone when its lifetime runs out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class LightningBolt : MonoBehaviour {
    [SerializeField]
    private Transform m_startTransform;
    
    [SerializeField]
    private Transform m_endTransform;

    [SerializeField]
    [Tooltip("Higher numbers create more line segments.")]
    private int m_generations = 6;
    
    [SerializeField]
    [Tooltip("How long each bolt should last before creating a new bolt.")]
    public float m_boltDuration = 0.05f;
    
    [SerializeField][Range(0, 1)]
    [Tooltip("How chaotic should the lightning be? (0-1)")]
    public float m_chaosFactor = 0.15f;

    [SerializeField]
    public float m_duration = 1f;
   
    private Vector3 m_lastStartPosition;
    private Vector3 m_lastEndPosition;
   
    /// <summary>
    /// Returns the start transform's position and caches it, so the bolt keeps its last start point
    /// if the transform is unset or destroyed. If no transform was ever set, the value is
    /// Vector3.zero.
    /// </summary>
    private Vector3 StartPosition { get {
        if (m_startTransform != null) {
            m_lastStartPosition = m_startTransform.position;
        }
        return m_lastStartPosition;
    }}

    /// <summary>
    /// Uses the same caching as StartPosition, for the end point, which PlaySound also reads.
    /// </summary>
    private Vector3 EndPosition { get {
        if (m_endTransform != null) {
            m_lastEndPosition = m_endTransform.position;
        }
        return m_lastEndPosition;
    }}

    private float m_boltTimer;
    private float m_timer;

    [SerializeField]
    private AudioSource m_audioSource;

    private LineRenderer m_lineRenderer;
    public LineRenderer lineRenderer { get {
        if (m_lineRenderer == null) {
            m_lineRenderer = GetComponent<LineRenderer>();
        }
        return m_lineRenderer;
    }}

    /// <summary>
    /// Index in m_segments where the newest generation begins. After GenerateLightningBolt it marks
    /// the range that UpdateLineRenderer draws.
    /// </summary>
    private int m_startIndex;
    
    /// <summary>
    /// Flat list of (start, end) pairs in path order, with each generation appended after the
    /// previous one.
    /// </summary>
    private List<KeyValuePair<Vector3, Vector3>> m_segments = new List<KeyValuePair<Vector3, Vector3>>();
    private Vector2 m_size;
    private Vector2[] m_offsets;
    private int m_animationPingPongDirection = 1;
    private int m_animationOffsetIndex;
    private bool m_active;
    private System.Random m_randomGenerator = new System.Random();
    private Gradient m_startGradient;
    
    /// <summary>
    /// Fixes two components at 1 and solves the dot product with the direction for the third,
    /// giving a perpendicular. The divisor is always a component that is nonzero for any nonzero
    /// input. Example: direction (1,0,0) gives (0,1,1) before normalizing.
    /// </summary>
    private void GetPerpendicularVector(ref Vector3 directionNormalized, out Vector3 side) {
        if (directionNormalized == Vector3.zero) {
            side = Vector3.right;
        } else {
            // find largest absolute component and key off of that for computing our perpendicular vector
            float x = directionNormalized.x;
            float y = directionNormalized.y;
            float z = directionNormalized.z;
            float xnew, ynew, znew;
            float absX = Mathf.Abs(x);
            float absY = Mathf.Abs(y);
            float absZ = Mathf.Abs(z);
            if (absX >= absY && absY >= absZ) // absX is the largest, most stable
            {
                ynew = 1.0f;
                znew = 1.0f;
                xnew = -(y * ynew + z * znew) / x;
            } else if (absY >= absZ) // absY is the largest, most stable
            {
                xnew = 1.0f;
                znew = 1.0f;
                ynew = -(x * xnew + z * znew) / y;
            } else
            {
                xnew = 1f;
                ynew = 1f;
                znew = -(x * xnew + y * ynew) / z;
            }

            side = new Vector3(xnew, ynew, znew).normalized;
        }
    }

    /// <summary>
    /// Appends the whole span, then each pass splits every segment of the previous pass in two at a
    /// displaced midpoint. With 6 generations the passes add 2, 4, ... 64 segments, and the last 64
    /// form one continuous path from start to end. A generation outside 0..8 adds nothing.
    /// </summary>
    private void GenerateLightningBolt(Vector3 start, Vector3 end, int generation, int totalGenerations, float offsetAmount) {
        
        if (generation < 0 || generation > 8) {
            return;
        }
        
        // add a new line segment
        m_segments.Add(new KeyValuePair<Vector3, Vector3>(start, end));
        if (generation == 0) {
            return;
        }

        // determine maximum offset
        Vector3 randomVector;
        // A non-positive offset is derived from the bolt length: a length of 10 with chaos 0.15
        // allows a deviation of 1.5.
        if(offsetAmount <= 0f){
            offsetAmount = (end - start).magnitude * m_chaosFactor;   
        }

        // go through each generation
        while (generation-- > 0) {
            int previousStartIndex = m_startIndex;
            m_startIndex = m_segments.Count;
            // Reads only the previous pass's range. Segments added in this loop lie at or after
            // m_startIndex and are split on the next pass.
            for (int i = previousStartIndex; i < m_startIndex; i++) {
                start = m_segments[i].Key;
                end = m_segments[i].Value;

                // determine mid point and randomize it
                Vector3 midPoint = (start + end) * 0.5f;
                RandomVector(ref start, ref end, offsetAmount, out randomVector);
                midPoint += randomVector;
                
                // add two new segments
                m_segments.Add(new KeyValuePair<Vector3, Vector3>(start, midPoint));
                m_segments.Add(new KeyValuePair<Vector3, Vector3>(midPoint, end));
            }

            // halve the distance the lightning can deviate for each generation down
            offsetAmount *= 0.5f;
        }
    }

    /// <summary>
    /// With an orthographic main camera, the offset stays in the XY plane with a signed length in
    /// [-offsetAmount, offsetAmount). In that case end is passed by ref and its z is set to
    /// start's, so the caller stores the flattened point. Otherwise the perpendicular is turned by
    /// a random angle around the segment and scaled by 0.1 to 1.1 times offsetAmount.
    /// </summary>
    public void RandomVector(ref Vector3 start, ref Vector3 end, float offsetAmount, out Vector3 result) {

        if (Camera.main != null && Camera.main.orthographic) {
			
			// can deviate on x and y
            end.z = start.z;
            Vector3 directionNormalized = (end - start).normalized;
            Vector3 side = new Vector3(-directionNormalized.y, directionNormalized.x, end.z);
            float distance = ((float) m_randomGenerator.NextDouble() * offsetAmount * 2f) - offsetAmount;
            result = (side * distance);
			return;
        }
		
		Vector3 directionNormalized2 = (end - start).normalized;
		Vector3 side2;
		GetPerpendicularVector(ref directionNormalized2, out side2);

		float scalar = ((float) m_randomGenerator.NextDouble() + 0.1f) * offsetAmount;
		float rotation = (float) m_randomGenerator.NextDouble() * 360.0f;
		result = Quaternion.AngleAxis(rotation, directionNormalized2) * side2 * scalar;
    }

    private void UpdateLineRenderer() {
        // The points are the first segment's start plus each segment's end, so 64 segments give 65
        // points.
        int segmentCount = m_segments.Count - m_startIndex + 1;
        m_lineRenderer.positionCount = segmentCount;
        if(segmentCount < 1)
            return;
        
        int index = 0;
        m_lineRenderer.SetPosition(index++, m_segments[m_startIndex].Key);
        
        for (int i = m_startIndex; i < m_segments.Count; i++) {
            m_lineRenderer.SetPosition(index++, m_segments[i].Value);
        }
        
        // Emptied so the next TriggerBolt builds from scratch; TriggerBolt also resets
        // m_startIndex.
        m_segments.Clear();
    }

    /// <summary>
    /// Rebuilds the gradient from the template keys each frame, with alpha scaled by the remaining
    /// fraction of lifetime. A 1 s bolt with 0.25 s left draws at a quarter of its starting alpha.
    /// m_startGradient is set only in CreateInstance, and the m_active check in Update limits this
    /// method to such instances.
    /// </summary>
    private void UpdateColor() {
        var gradient = new Gradient();
        gradient.SetKeys(m_startGradient.colorKeys, m_startGradient.alphaKeys);
        var alphaKeys = gradient.alphaKeys;
        for (var i = 0; i < alphaKeys.Length; i++) {
            alphaKeys[i].alpha = alphaKeys[i].alpha * (m_timer/m_duration);
        }
        gradient.SetKeys(m_startGradient.colorKeys, alphaKeys);
        m_lineRenderer.colorGradient = gradient;
    }
    void Start () {
        m_lineRenderer = GetComponent<LineRenderer>();
        m_lineRenderer.positionCount = 0;
    }
    
    void Update () {
        // Inactive objects, such as the template, never animate or destroy themselves.
        if (!m_active) {
            return;
        } else if (m_timer <= 0f) {
            Destroy(gameObject);
            return;
        }
        UpdateColor();
        if (m_boltTimer <= 0.0f) {
            TriggerBolt();
        }
        m_boltTimer -= Time.deltaTime;
        m_timer -= Time.deltaTime;
    }
    
    public void TriggerBolt() {
        // Carries any overshoot into the next interval: with a 0.05 s duration and the timer at
        // -0.01, the next bolt is due in 0.04 s.
        m_boltTimer = m_boltDuration + Mathf.Min(0f, m_boltTimer);
        m_startIndex = 0;
        GenerateLightningBolt(StartPosition, EndPosition, m_generations, m_generations, 0f);
        UpdateLineRenderer();
    }

    /// <summary>
    /// Clones this object and configures the clone, not this one. lineRenderer is read before
    /// TriggerBolt so that m_lineRenderer is filled, because UpdateLineRenderer uses the field
    /// directly.
    /// </summary>
    public LightningBolt CreateInstance(Transform startTransform, Transform endTransform, float duration){
        var instance = Instantiate(gameObject).GetComponent<LightningBolt>();
        instance.m_startTransform = startTransform;
        instance.m_endTransform = endTransform;
        instance.m_duration = duration;
        instance.m_startGradient = instance.lineRenderer.colorGradient;
        instance.m_timer = duration;
        instance.m_active = true;
        instance.TriggerBolt();
        instance.PlaySound();
		return instance;
    }

    /// <summary>
    /// Moves the audio source to the bolt's end point before playing, so m_audioSource must be
    /// assigned.
    /// </summary>
    public void PlaySound(){
        m_audioSource.transform.position = EndPosition;
        m_audioSource.Play();
    }
}
