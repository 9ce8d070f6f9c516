/*
 * Records one contact between two unscaled physics objects: its point, normal, relative velocity
 * and the unscaled time it began. Equality and hash depend only on the ordered pair of objects, so
 * UnscaledPhysicsController can match a contact across steps even when its point or normal
 * changes.
 */
using UnityEngine;
using UI = UnityEngine.UI;

namespace CrossPromotion
{
	public class UnscaledCollision
	{
		public readonly Vector3 point;
		public readonly Vector3 normal;

		public readonly UnscaledPhysicsObject otherObject;
		public readonly UnscaledPhysicsObject thisObject;

		public readonly Vector3 relativeVelocity;
			
		private float initialCollitionTime;

		public UnscaledCollision (Vector3 point, Vector3 normal, UnscaledPhysicsObject otherObject, UnscaledPhysicsObject thisObject)
		{
			this.point = point;
			this.normal = normal;

			this.otherObject = otherObject;
			this.thisObject = thisObject;

			// Taken once at creation as the other object's velocity minus this one's.
			this.relativeVelocity = otherObject.velocity - thisObject.velocity;
				
			this.initialCollitionTime = Time.unscaledTime;
		}

		public float collisionTime
		{
			get
			{
				// The controller keeps stay records from earlier steps, so this value grows for as
				// long as the contact lasts.
				return Time.unscaledTime - this.initialCollitionTime;
			}
		}
			
		public override int GetHashCode ()
		{
			// Order-dependent, like Equals: (A,B) and (B,A) are different contacts.
			return (otherObject.GetHashCode() * 37) + (thisObject.GetHashCode() * 31);
		}

		public bool Equals (UnscaledCollision otherCollision) 
		{ 
			if ( otherCollision == null) return false; 
			return otherCollision.otherObject.Equals(this.otherObject) && otherCollision.thisObject.Equals(this.thisObject);
		}
			
		public override bool Equals(object obj) 
		{ 
			if(obj == null) return false; 
			UnscaledCollision otherColliciion = obj as UnscaledCollision;
			if(otherColliciion == null) return false; 
			else return Equals(otherColliciion);
		}

	}
}
