/*
 * Builds a row of coins along the track path and lifts each one onto an inverted parabola, so the
 * row forms an arc. On Start, when spawnOnStart is set, it either takes the arc width and height
 * straight from the inspector (fixedValues) or works them out from the game rules' jump speed,
 * gravity and the character's speed multiplier. Both routes go through SpawnCoins into
 * SpawnCoinsRoutine. The routine spaces the coins evenly around the module position shifted by
 * offset, waits until the path is long enough, and gets each coin from CoinSpawnerManager.
 */
using UnityEngine;

public class CoinSpawnerArc : MonoBehaviour
{
    [SerializeField]
    private Transform m_coinParent;
    float coinDistance = 2;
    [SerializeField]
    float length;
    [SerializeField]
    float maxHeight;
    [SerializeField]
    float maxArcLength;
    [SerializeField]
    float offset;
    [SerializeField]
    private bool spawnOnStart = true;
    [SerializeField]
    private bool fixedValues;

    private CoinSpawnerManager m_spawnerManager;
    private void Start()
    {
        m_spawnerManager = CoinSpawnerManager.Instance;
        if (spawnOnStart)
        {
            if (fixedValues)
            {
                SpawnCoins();
            }
            else
            {
                var character = GameRules.current.character;
                var gameRules = GameRules.current;
                if (character != null && gameRules != null)
                {
                    float g = gameRules.baseJumpSpeed;
                    float gravity = System.Math.Abs(character.defaultGravityScale * Physics.gravity.y);

                    // Time to reach the top of a jump with launch speed g. For example, g = 10 and
                    // gravity = 20 gives 0.5 s.
                    float airtime = g / gravity;

                    // Peak jump height g²/(2·gravity). With the numbers above, 0.5·100/20 = 2.5.
                    float drop = 0.5f * (g * g / gravity);
                    // Time to fall back from the peak, sqrt(2.5 / 10) = 0.5 s, which matches
                    // airtime. The sum below is therefore the whole time spent in the air.
                    float halfJumpDist = Mathf.Sqrt(Mathf.Abs((0 - drop) / (0.5f * gravity)));

                    // Stays 0 when the character has no DistanceSpeedMultiplier, which makes dist
                    // and arcLength 0.
                    float speedMultiplier = 0;
                    if (character.GetComponent<DistanceSpeedMultiplier>())
                    {
                        character.GetComponent<DistanceSpeedMultiplier>().GetSpeedMultiplier(ref speedMultiplier);
                    }

                    float dist = speedMultiplier * (airtime + halfJumpDist);
                    // arcLength is the half-width a of the parabola, capped at half of
                    // maxArcLength.
                    float arcLength = Mathf.Clamp(dist * 0.5f, 0, maxArcLength * 0.5f);
                    float maxHeight = Mathf.Clamp(drop, 0, this.maxHeight);
                    // For example, length 9 with spacing 2 gives 4 coins.
                    var amount = Mathf.FloorToInt(length / coinDistance);

                    SpawnCoins(amount, amount * coinDistance, arcLength, maxHeight, offset);
                }
            }
        }
    }

    /// <summary>
    /// Evaluates h·(1 − x²/a²): the peak h is at x = 0, the curve is 0 at ±a and negative beyond.
    /// For example, h = 4, a = 2, x = 1 gives 3.
    /// </summary>
    public float CalcHeight(float h, float a, float x)
    {
        if (h == 0)
            return 0;
        return -1 * (h / (a * a) * (x + a) * (x - a));
    }

    public void SpawnCoins()
    {
        int q = Mathf.FloorToInt(length / coinDistance);
        SpawnCoins(q, q * coinDistance, maxArcLength * 0.5f, maxHeight, offset);
    }

    public void SpawnCoins(int q, float dist, float a, float h, float offset = 0)
    {
        StartCoroutine(SpawnCoinsRoutine(q, q * coinDistance, a, h, offset));
    }


    public System.Collections.IEnumerator SpawnCoinsRoutine(int q, float dist, float a, float h, float offset)
    {
        var str = PathController.GetStreetAt(transform.position);
        var modulePos = GetComponent<ObstacleController>().modulePosition;

        if (m_coinParent == null)
        {
            m_coinParent = GetComponentInParent<ObstacleModule>().transform;
        }

        // For example, q = 4 and dist = 8 give step 2 and start −3 + offset, so x takes the values
        // −3, −1, 1, 3 around the offset.
        float step = dist / q;
        float start = -(step * (q - 1) / 2) + offset;

        // The module's local z converted into a distance along the whole path. Each x is added to
        // it.
        float startDist = PathController.Instance.GetGlobalDistance(str, modulePos.z);

        for (int i = 0; i < q; i++)
        {
            float x = start + (step * i);

            //Wait for path extension if necessary
            while (startDist + x > PathController.Instance.maxLength)
            {
                yield return null;
            }

            Vector3 currentPos = PathController.Instance.GetPosition(startDist + x, modulePos.x);

            // Clamping to 0..100 keeps coins outside ±a at the module's height instead of below
            // it.
            currentPos.y += modulePos.y + Mathf.Clamp(CalcHeight(h, a, x), 0, 100);

            var newCoin = m_spawnerManager.getCoinToSpawn(currentPos, m_coinParent);

            // Turns the coin to face along the path at its own position.
            newCoin.transform.forward = PathController.Instance.GetDirection(startDist + x);
        }
    }
}
