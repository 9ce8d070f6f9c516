using UnityEngine;

namespace BR.Multiplayer
{
	/// <summary>
	/// Drives a computer-controlled racer through its InputListener, as a player's swipes would.
	/// A few times a second it looks down its lane with two rays, one at knee height and one at head
	/// height: an obstacle hit only low is jumped, one hit only high is crouched under, one hit by
	/// both is avoided by moving to a free side lane. With the way clear it steers towards a pickup
	/// box ahead, and it uses the pickup it holds after a short random wait. Now and then it misses
	/// an obstacle on purpose, so it can be beaten. It is made a child of the racer, so it goes with
	/// it.
	/// </summary>
	public class BusCharacterIA : MonoBehaviour
	{
		[SerializeField] private float m_thinkInterval = 0.1f;
		[SerializeField] private float m_lookAheadDistance = 25f;
		[SerializeField] private float m_reactionTime = 0.35f;
		[SerializeField] private float m_lowProbeHeight = 0.5f;
		[SerializeField] private float m_highProbeHeight = 1.8f;
		[SerializeField] private LayerMask m_obstacleMask = ~0;
		[SerializeField, Range(0f, 1f)] private float m_mistakeChance = 0.1f;
		[SerializeField] private float m_minPickupUseDelay = 1f;
		[SerializeField] private float m_maxPickupUseDelay = 4f;

		private BusRushCharacter m_character;
		private InputListener m_input;
		private PickupHandler m_pickupHandler;
		private float m_nextThinkTime;
		private Collider m_judgedObstacle;
		private float m_pickupUseTime = -1f;

		private struct LaneScan
		{
			public bool lowHit;
			public bool highHit;
			public float distance;
			public Collider obstacle;

			public bool blocked { get { return lowHit || highHit; } }
		}

		public void ActiveIA(BusRushCharacter character)
		{
			m_character = character;
			m_input = character.GetComponent<InputListener>();
			m_pickupHandler = character.GetComponent<PickupHandler>();
			transform.SetParent(character.transform, false);
		}

		private void Update()
		{
			if (m_character == null)
			{
				Destroy(gameObject);
				return;
			}
			if (m_input == null || m_character.isDead)
			{
				return;
			}

			UsePickupWhenReady();

			if (Time.time >= m_nextThinkTime)
			{
				m_nextThinkTime = Time.time + m_thinkInterval;
				Think();
			}
		}

		private void Think()
		{
			float speed = m_character.currentSpeed;
			if (speed <= 0.01f || PathController.Instance == null)
			{
				return;
			}

			int lane = Mathf.RoundToInt(m_character.currentLane);
			LaneScan ahead = Scan(lane, m_lookAheadDistance);

			if (!ahead.blocked)
			{
				SteerToPickup(lane);
				return;
			}

			bool wall = ahead.lowHit && ahead.highHit;
			if (wall)
			{
				// Side lanes are judged up to just past the obstacle ahead.
				int freeLane = ChooseFreeLane(lane, ahead.distance + 2f);
				if (freeLane != lane)
				{
					MoveTowardsLane(lane, freeLane);
					// The racer refuses a lane with no street under it; then it has to jump.
					if (Mathf.RoundToInt(m_character.currentLane) != lane)
					{
						return;
					}
				}
			}

			if (ahead.distance / speed > m_reactionTime || ahead.obstacle == m_judgedObstacle)
			{
				return;
			}

			// Each obstacle is judged once; a missed one is run into.
			m_judgedObstacle = ahead.obstacle;
			if (Random.value < m_mistakeChance)
			{
				return;
			}

			if (ahead.highHit && !ahead.lowHit)
			{
				m_input.Crouch();
			}
			else
			{
				// Low obstacles are jumped; with every lane blocked a jump is the best try.
				m_input.Jump();
			}
		}

		/// <summary>
		/// Casts the two probes forward along the path from the given lane, at the racer's height.
		/// Only colliders of obstacles count, never the racer's own.
		/// </summary>
		private LaneScan Scan(int lane, float range)
		{
			LaneScan scan = new LaneScan();
			scan.distance = range;

			float distance = m_character.currentDistance;
			Vector3 origin = PathController.Instance.GetPositionLaneIndex(distance, lane, true);
			origin.y = m_character.transform.position.y;
			Vector3 direction = PathController.Instance.GetDirection(distance);

			RaycastHit lowHit;
			if (Probe(origin + Vector3.up * m_lowProbeHeight, direction, range, out lowHit))
			{
				scan.lowHit = true;
				scan.distance = lowHit.distance;
				scan.obstacle = lowHit.collider;
			}

			RaycastHit highHit;
			if (Probe(origin + Vector3.up * m_highProbeHeight, direction, range, out highHit))
			{
				scan.highHit = true;
				if (highHit.distance < scan.distance || !scan.lowHit)
				{
					scan.distance = highHit.distance;
					scan.obstacle = highHit.collider;
				}
			}

			return scan;
		}

		private bool Probe(Vector3 origin, Vector3 direction, float range, out RaycastHit nearest)
		{
			nearest = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, range, m_obstacleMask, QueryTriggerInteraction.Ignore))
			{
				if (hit.collider == null || hit.collider.transform.IsChildOf(m_character.transform))
				{
					continue;
				}
				ObstacleController obstacle = hit.collider.GetComponentInParent<ObstacleController>();
				if (obstacle == null || !obstacle.enabled)
				{
					continue;
				}
				if (!found || hit.distance < nearest.distance)
				{
					nearest = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// A side lane with nothing in it up to clearDistance; when both are free, the one with a
		/// pickup box ahead, else either at random. Returns the current lane when neither is free.
		/// Lanes with no street are refused later by the racer's own move.
		/// </summary>
		private int ChooseFreeLane(int lane, float clearDistance)
		{
			bool leftFree = !Scan(lane - 1, clearDistance).blocked;
			bool rightFree = !Scan(lane + 1, clearDistance).blocked;
			if (leftFree && rightFree)
			{
				int pickupLane;
				if (FindPickupAhead(out pickupLane) && pickupLane != lane)
				{
					return pickupLane < lane ? lane - 1 : lane + 1;
				}
				return Random.value < 0.5f ? lane - 1 : lane + 1;
			}
			if (leftFree)
			{
				return lane - 1;
			}
			return rightFree ? lane + 1 : lane;
		}

		private void SteerToPickup(int lane)
		{
			if (m_pickupHandler != null && m_pickupHandler.actualPickup != null)
			{
				return; // already holding one
			}

			int pickupLane;
			if (!FindPickupAhead(out pickupLane) || pickupLane == lane)
			{
				return;
			}

			int nextLane = pickupLane < lane ? lane - 1 : lane + 1;
			if (!Scan(nextLane, m_lookAheadDistance).blocked)
			{
				MoveTowardsLane(lane, nextLane);
			}
		}

		/// <summary>
		/// The lane of the nearest active pickup box ahead within the look-ahead distance.
		/// </summary>
		private bool FindPickupAhead(out int pickupLane)
		{
			pickupLane = 0;
			float nearest = float.MaxValue;
			float distance = m_character.currentDistance;
			foreach (PickupBox box in FindObjectsOfType<PickupBox>())
			{
				Vector3 position = box.transform.position;
				float boxDistance = PathController.Instance.GetDistance(position);
				float ahead = boxDistance - distance;
				if (ahead > 0f && ahead <= m_lookAheadDistance && ahead < nearest)
				{
					nearest = ahead;
					pickupLane = PathController.Instance.GetNearestLane(boxDistance, position);
				}
			}
			return nearest != float.MaxValue;
		}

		private void MoveTowardsLane(int lane, int targetLane)
		{
			if (targetLane < lane)
			{
				m_input.MoveLeft();
			}
			else if (targetLane > lane)
			{
				m_input.MoveRight();
			}
		}

		/// <summary>
		/// A held pickup is used after a random wait, through the same event a player's button
		/// sends.
		/// </summary>
		private void UsePickupWhenReady()
		{
			if (m_pickupHandler == null || m_pickupHandler.actualPickup == null)
			{
				m_pickupUseTime = -1f;
				return;
			}
			if (m_pickupUseTime < 0f)
			{
				m_pickupUseTime = Time.time + Random.Range(m_minPickupUseDelay, m_maxPickupUseDelay);
			}
			else if (Time.time >= m_pickupUseTime)
			{
				m_pickupUseTime = -1f;
				Messenger.Broadcast(MultiplayerEvents.PickupEvents.PickupUsed, m_pickupHandler.clientId);
			}
		}
	}
}
