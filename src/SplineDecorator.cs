/*
 * Places copies of item prefabs along a BezierSpline or a BezierCurve at evenly spaced parameter
 * values, optionally turned to face along the path. Awake spawns automatically, but only outside
 * the editor. In the editor, turning on spawnstuff makes Update spawn one batch along the curve,
 * because the class also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SplineDecorator : MonoBehaviour {

	public BezierSpline spline = null;

	public BezierCurve curve = null;

	public int frequency;

	public bool lookForward;

	public bool spawnstuff;

	public Transform[] items = null;



	void Update(){

		if (spawnstuff) {
			// Cleared at once, so each toggle spawns a single batch.
			spawnstuff = false;
			float stepSize = frequency * items.Length;

			if (curve != null) {
				// frequency copies of items[0] go at t = 0, 1/f …, (f-1)/f, so nothing lands on t
				// = 1.
				stepSize = 1f / frequency;
				int castItems = 0;
				for (int i = 0; i < frequency; i++) {

						var go = Instantiate (items [0]) as Transform;

						Vector3 p1 = curve.GetPoint (i * stepSize);
						// The copy has no parent yet, so localPosition is the world position.
						// Assigning parent afterwards keeps that world position, which matches
						// GetPoint's world-space result.
						go.transform.localPosition = p1;

						if (lookForward) {
							go.transform.LookAt (p1 + curve.GetDirection (i * stepSize));
						}

						go.transform.parent = this.transform;
				}
			}

		}
	}


	private void Awake () {
		// Application.isEditor is also true in the editor's play mode, so this spawn runs only in
		// builds.
		if (Application.isEditor) return; // dont spawn on Editor Mode.

		if (frequency <= 0 || items == null || items.Length == 0) {
			return;
		}
		float stepSize = frequency * items.Length;
		if (spline != null) {
			// Example: frequency 2 and 3 items give 6 copies. Without a loop the step is 1/5,
			// covering t = 0 to 1 inclusive; with a loop it is 1/6, so the last copy stops short
			// of t = 1.
			if (spline.Loop || stepSize == 1f) {
				stepSize = 1f / stepSize;
			} else {
				stepSize = 1f / (stepSize - 1);
			}

			int castItems = 0;
			for (int i = 0; i < frequency; i++) {

				// Items are placed in repeating order (item 0, 1, 2, 0, 1, 2 …), with castItems
				// counting positions across both loops.
				for (int j = 0; j < items.Length; j++) {
					var go = Instantiate (items [j]) as Transform;

					Vector3 p1 = spline.GetPoint (castItems * stepSize);
					go.transform.localPosition = p1;

					if (lookForward) {
						go.transform.LookAt (p1 + spline.GetDirection(castItems * stepSize));
					}

					go.transform.parent = this.transform;
					castItems++;
				}	
			}
		}

		if (curve != null) {
			stepSize = 1f / frequency;
			for (int i = 0; i < frequency; i++) {
				// The curve uses only items[0], with the same spacing as in Update.
				var go = Instantiate (items [0]) as Transform;

				Vector3 p1 = curve.GetPoint (i * stepSize);
				go.transform.localPosition = p1;

				if (lookForward) {
					go.transform.LookAt (p1 + curve.GetDirection(i * stepSize));
				}

				go.transform.parent = this.transform;
			}
		}

	}
}
