/*
 * Sets the character's speed from a curve sampled at travelled distance, scaled by the remote
 * config value "speed_factor". Initialize must run before speed is read, as it stores the curve,
 * reads the factor and subscribes to SpeedGetter.
 */
using System.Globalization;
using UnityEngine;



[RequireComponent(typeof(BusRushCharacter))]
public class DistanceSpeedMultiplier : MonoBehaviour {
	private BusRushCharacter m_character;
    [SerializeField] private AnimationCurve m_curve = null;
    private float m_multiplierFactor = 1f;

	public void Initialize(AnimationCurve curve) {
		m_curve = curve;

        string speedFactor = AlbeTix.BxRemoteConfig.instance.GetStringProperty("speed_factor", string.Empty);
        float sf = 1;

        // The factor is used only if the string is non-empty and parses with invariant culture,
        // for example "1.2". Otherwise it stays 1.
        if (!string.IsNullOrEmpty(speedFactor) && float.TryParse(speedFactor, NumberStyles.Float, CultureInfo.InvariantCulture, out sf)) {
            m_multiplierFactor = sf;
        }

        m_character = GetComponent<BusRushCharacter>();
		m_character.SpeedGetter += GetSpeedMultiplier;
	}

	public void GetSpeedMultiplier( ref float speed ) {
		// Overwrites the incoming speed rather than scaling it.
		speed = m_curve.Evaluate( m_character.currentDistance ) * m_multiplierFactor ;
	}
}
