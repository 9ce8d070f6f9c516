/*
 * Steps a small collision system on unscaled time for registered UnscaledPhysicsObject components.
 * Each time _timeStep of real time passes, it collects every live object's contacts against all
 * registered objects and pushes bubbles that have left the camera bounds back inward. It then
 * compares the contacts with the previous step's to send enter, exit and stay messages. Nothing
 * runs until Init is called, and the camera bounds are set from CrossPromotionController.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using System.Collections.Generic;
using AlbeTix;

namespace CrossPromotion
{
	public class UnscaledPhysicsController : MonoBehaviour
	{
		private static UnscaledPhysicsController _instance;

		[SerializeField]
		private float _timeStep;
			
		private float _elapsedTime;

		private List<UnscaledPhysicsObject> _physicsObjects;
		private List<UnscaledCollision> _collisions = null;

		private Bounds _cameraBounds;

		private bool _initialized;

		/// <summary>
		/// Found in the scene on first use and cached.
		/// </summary>
		public static UnscaledPhysicsController instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = FindObjectOfType<UnscaledPhysicsController>();
				}

				return _instance;
			}
		}

		/// <summary>
		/// Created on demand, so objects can register before Init.
		/// </summary>
		private List<UnscaledPhysicsObject> physicsObjects
		{
			get
			{
				if(_physicsObjects == null)
					_physicsObjects = new List<UnscaledPhysicsObject>();

				return this._physicsObjects;
			}
		}

		public Bounds cameraBounds
		{
			get
			{
				return this._cameraBounds;
			}
			set
			{
				this._cameraBounds = value;
			}
		}

		public void Init()
		{
			this._elapsedTime = 0f;
			this._collisions = new List<UnscaledCollision>();
			this._initialized = true;
		}

		void Update()
		{
			if(!this._initialized)
				return;

			this._elapsedTime += Time.unscaledDeltaTime;

			if(_elapsedTime >= this._timeStep)
			{
				// Resetting to zero rather than subtracting the step drops leftover time; for
				// example, a step of 0.1 with 0.06 s frames fires every second frame, 0.12 s
				// apart.
				this._elapsedTime = 0f;

				List<UnscaledCollision> currentCollisions = new List<UnscaledCollision>();

				//Get Current Collision
				foreach(UnscaledPhysicsObject po in this.physicsObjects)
				{
					if(po)
					{
						bool isinBounds = false;

						isinBounds = this._cameraBounds.Contains(po.transform.position);

						List<UnscaledCollision> currentObjectCollisions = po.CheckCollision(this.physicsObjects);

						if(currentObjectCollisions.Count > 0)
						{
							foreach(UnscaledCollision c in currentObjectCollisions)
							{
								currentCollisions.Add(c);
							}
						}

						if(!isinBounds)
						{
							BubbleController bubble = po.GetComponent<BubbleController>();
							if(bubble)
							{
								// Velocity gains -0.2 times the bubble's local position, scaled by
								// this controller's x lossy scale, so bubbles farther from their
								// parent's origin are pulled back harder.
								bubble._velocity += -(po.transform.localPosition * 0.2f * transform.lossyScale.x);
							}
						}
					}
				}

				//Send Collision Enter and Exit
				List<UnscaledCollision> collisionEnter = currentCollisions.FindAll( (UnscaledCollision col) =>
				                                                                    {
																						// Contains uses UnscaledCollision.Equals, so a
																						// contact counts as new only when its object pair
																						// was absent in the previous step.
																						return !(this._collisions.Contains(col)); 
								 													}
				);
				
				List<UnscaledCollision> collisionExit = this._collisions.FindAll( (UnscaledCollision col) =>
				                                                                 {
																			             return !(currentCollisions.Contains(col)); 
								 												 }
				);

				// Keeps the previous step's records, so their start time and collisionTime keep
				// running.
				List<UnscaledCollision> currentStay = this._collisions.FindAll( (UnscaledCollision col) =>
				                                                                {
																					return currentCollisions.Contains(col);
								 												}
				);

				if(collisionEnter != null)
				{
					foreach(UnscaledCollision col in collisionEnter)
					{
						// Skips contacts whose object has been destroyed since detection.
						if (col.thisObject)
						{
							col.thisObject.SendUnscaledCollisionEnter(col);
						}
					}
				}

				if(collisionExit != null)
				{
					foreach(UnscaledCollision col in collisionExit)
					{
						if (col.thisObject)
						{
							col.thisObject.SendUnscaledCollisionExit(col);
						}
					}
				}
				
				//Send Collision Stay
				if(currentStay != null && currentStay.Count > 0)
				{
					foreach(UnscaledCollision col in currentStay)
					{
						if (col.thisObject)
						{
							col.thisObject.SendUnscaledCollisionStay(col);
						}
					}
				}
				
				// The next step compares against stay plus enter; exited contacts are dropped.
				currentStay.AddRange(collisionEnter);
				
				this._collisions = currentStay;
			}
		}

		public void AddPhysicsObject(UnscaledPhysicsObject toAdd)
		{
			// Registering the same object twice has no effect.
			if(!this.physicsObjects.Contains(toAdd))
				this.physicsObjects.Add(toAdd);
		}

		public void RemovePhysicsObject(UnscaledPhysicsObject toRemove)
		{
			this.physicsObjects.Remove(toRemove);
		}
		
		void OnDrawGizmos() 
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(this._cameraBounds.center, this._cameraBounds.size);
		}
	}
}
