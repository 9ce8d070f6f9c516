/*
 * Traces a spring jump arc by stepping a simple physics simulation. It starts slightly above this
 * object and draws each step as a debug line until the arc falls below height 0.
 */
using UnityEngine;
using UnityEngine.Events;
using BusRush;

public class SpringCoinSpawner : MonoBehaviour
{
    #region PRIVATE VARIABLES

    [SerializeField]
    private Spring m_spring;

    #endregion

    private void SpawnCoins()
    {
        // The start velocity uses the spring's jump power on Y and its forward speed on Z, so the
        // arc runs along world Z.
        var velocity = new Vector3(0, m_spring.jumpPower, m_spring.forwardSpeed);
        var lastPosition = transform.position;
        var currentPosition = lastPosition;
        currentPosition += Vector3.up * 0.1f; // to avoid collider below the height of the street 0


        while (currentPosition.y >= 0)
        {
            Debug.DrawLine(lastPosition, currentPosition);
            lastPosition = currentPosition;
            // Steps by the fixed timestep with gravity scaled by four. The traced arc matches a
            // body under that stronger gravity, not plain Physics.gravity.
            currentPosition += velocity * Time.fixedDeltaTime;
            var gravityForce = Physics.gravity*4f;
            velocity += gravityForce * Time.fixedDeltaTime;
        }
    }

}
