/*
 * Moves an object by its own damped velocity on unscaled time and registers it with
 * UnscaledPhysicsController, which calls CheckCollision on each step. Only non-kinematic objects
 * with a CircleCollider2D detect contacts. Each other registered collider is tested first by
 * bounds and then by raycasts that find a point and normal. Results are delivered as
 * OnUnscaledCollisionEnter, Stay and Exit messages to components on the same GameObject.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using System.Collections.Generic;

namespace CrossPromotion
{
	public class UnscaledPhysicsObject : MonoBehaviour
	{
		[SerializeField]
		private string m_tag;
		[SerializeField]
		private Vector3 _velocity;
		/// <summary>
		/// Set by SetCollisionDisabled; while true, CheckCollision2D returns an empty list.
		/// </summary>
		bool isKinematic;

		#region Custom

		private Collider2D m_collider;

		#endregion Custom
		
		#region Getters And Setters

		#region Custom
		
		/// <summary>
		/// Returns the serialized m_tag instead of the built-in GameObject tag when accessed
		/// through this type.
		/// </summary>
		public string tag
		{
			get
			{
				return this.m_tag;
			}
		}
		
		#endregion Custom

		public Vector3 velocity
		{
			get
			{
				return this._velocity;
			}

			set
			{
				this._velocity = value;
			}
		}

		/// <summary>
		/// The first Collider2D found is cached; circleCollider is null when it is not a circle.
		/// </summary>
		public Collider2D collider
		{
			get
			{
				if(this.m_collider == null)
					this.m_collider = this.GetComponent<Collider2D>();
				
				return this.m_collider;
			}
		}

		public CircleCollider2D circleCollider
		{
			get
			{
				if(this.collider != null)
					return (this.collider as CircleCollider2D);

				return null;
			}
		}

		#endregion Getters and Setters

		#region MonoBehaviour

		void Awake ()
		{
			this.isKinematic = false;
			this._velocity = Vector3.zero;
		}

		// Use this for initialization
		void Start ()
		{
			this._velocity = Vector3.zero;

			// Registers only if a controller exists in the scene.
			if(UnscaledPhysicsController.instance)
				UnscaledPhysicsController.instance.AddPhysicsObject(this);
		}
		
		// Update is called once per frame
		void Update()
		{
			this.UpdateUnscaledPhysics();
		}

		void UpdateUnscaledPhysics()
		{
			// Velocity loses the fraction dt each frame; at 60 fps it is multiplied by 1-1/60 per
			// frame, leaving about 36% after one second. Position then moves by the damped
			// velocity.
			_velocity += -this._velocity * Time.unscaledDeltaTime;

			this.transform.position += this._velocity * Time.unscaledDeltaTime;
		}

		void OnDrawGizmos() 
		{
			if(this.GetComponent<Collider2D>() && this.GetComponent<Collider2D>() is CircleCollider2D)
			{
				CircleCollider2D col = this.GetComponent<Collider2D>() as CircleCollider2D;
				// Radius uses only the x lossy scale, as in CheckCollision2D.
				float radius = col.radius * this.transform.lossyScale.x;
				Gizmos.DrawWireSphere( col.transform.TransformPoint(col.offset), radius);
			}
		}
		
		public void SetCollisionDisabled(bool value)
		{		
			// false re-registers the object (duplicates are ignored); true, or a destroyed object,
			// unregisters it. The flag is set either way.
			if(!value && this)
				UnscaledPhysicsController.instance.AddPhysicsObject(this);
			else
				UnscaledPhysicsController.instance.RemovePhysicsObject(this);

			this.isKinematic = value;
		}

		void OnDestroy()
		{
			if(UnscaledPhysicsController.instance)
				UnscaledPhysicsController.instance.RemovePhysicsObject(this);
		}

		#endregion MonoBehaviour
		
		#region Collision

		public List<UnscaledCollision> CheckCollision2D(List<UnscaledPhysicsObject> allPhysicsObjects)
		{
			List<UnscaledCollision> collisions = new List<UnscaledCollision>();
			
			if(this.circleCollider != null && !this.isKinematic)
			{
				// The world center of the collider offset; the radius scales with the x lossy
				// scale only.
				Vector3 position = this.collider.transform.TransformPoint(this.collider.offset);
				float radius = this.circleCollider.radius * this.transform.lossyScale.x;

				foreach(UnscaledPhysicsObject otherObject in allPhysicsObjects)
				{				
					Collider2D otherCollider = otherObject.collider;
					
					// Skips its own collider.
					if(otherCollider != this.collider)
					{
						// Broad phase: the other collider is tested further only if the bounds
						// overlap or its bounds contain this object's position.
						if(!this.collider.bounds.Intersects(otherCollider.bounds))
					    {
							if(!otherCollider.bounds.Contains(this.collider.transform.position))
							{
								continue;
							}
						}

						UnscaledPhysicsObject otherPhysicsObject = otherCollider.GetComponent<UnscaledPhysicsObject>();

						if(otherPhysicsObject)
						{
							if(otherCollider is CircleCollider2D)
							{
								// The ray starts one radius behind this center, away from the
								// other object, and casts two radii toward it on the other
								// collider's layer. The first hit on that collider gives the point
								// and normal; no hit means no contact.
								Vector3 direction = otherCollider.transform.position - this.transform.position;
								direction = direction.normalized;
								
								Ray ray = new Ray(position - (direction * radius), direction);
							
								if(ray.direction != Vector3.zero)
								{
									RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, radius*2f, 1 << otherCollider.gameObject.layer);								
								
									foreach(RaycastHit2D hit in hits)
									{	
										if(hit.collider == otherCollider)
										{
											collisions.Add(new UnscaledCollision(hit.point, hit.normal, otherPhysicsObject, this));
											break;
										}
									}
								}								
								else
								{
									// Coincident centers give a zero direction, so a contact is
									// recorded at this position using the other object's forward
									// as the normal.
									collisions.Add(new UnscaledCollision(this.transform.position, otherCollider.transform.forward, otherPhysicsObject, this));
								}
							}
							else if(otherCollider is BoxCollider2D)
							{								
								// Tries the directions right, down, left and up in that order,
								// each starting one radius behind the center, and stops at the
								// first hit on the box. With no hit, a contact is still recorded
								// at this position using the box's forward as the normal.
								Vector3 direction = Vector3.right;
								Ray ray = new Ray(position - (direction * radius), direction);
								
								bool valid = false;
								
								if(ray.direction != Vector3.zero)
								{
									for(int i = 0; i < 4 && !valid; i++)
									{									
										RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, radius*2f, 1 << otherCollider.gameObject.layer);
										
										foreach(RaycastHit2D hit in hits)
										{	
											if(hit.collider == otherCollider)
											{
												collisions.Add(new UnscaledCollision(hit.point, hit.normal, otherPhysicsObject, this));
												valid = true;
												break;
											}
										}

										if(i == 0)
										{
											ray.direction = Vector3.down;
										}
										else if(i == 1)
										{
											ray.direction = Vector3.left;
										}
										else if(i == 2)
										{
											ray.direction = Vector3.up;
										}
										ray.origin = position - (ray.direction * radius);
									}
									
									if(!valid)
									{
										collisions.Add(new UnscaledCollision(this.transform.position, otherCollider.transform.forward, otherPhysicsObject, this));
									}
								}
								else
								{
									collisions.Add(new UnscaledCollision(this.transform.position, otherCollider.transform.forward, otherPhysicsObject, this));
								}								
							}
							else
							{
								// Any other collider type records a contact once the broad phase
								// passes.
								collisions.Add(new UnscaledCollision(this.transform.position, otherCollider.transform.forward, otherPhysicsObject, this));
							}
						}
					}
				}
			}

			return collisions;
		}

		/// <summary>
		/// Entry point that the controller calls on each step.
		/// </summary>
		public List<UnscaledCollision> CheckCollision(List<UnscaledPhysicsObject> allPhysicsObjects)
		{
			return this.CheckCollision2D(allPhysicsObjects);
		}

		public void SendUnscaledCollisionEnter(UnscaledCollision collision)
		{
			// DontRequireReceiver avoids an error when no component handles the message.
			this.gameObject.SendMessage("OnUnscaledCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}
		
		public void SendUnscaledCollisionStay(UnscaledCollision collision)
		{
			this.gameObject.SendMessage("OnUnscaledCollisionStay", collision, SendMessageOptions.DontRequireReceiver);
		}
		
		public void SendUnscaledCollisionExit(UnscaledCollision collision)
		{
			this.gameObject.SendMessage("OnUnscaledCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
		}

		#endregion
	}
}
