using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Extension helpers shared by the game's scripts: delayed calls, safe coroutine restarts,
/// components, layers, transforms and small value helpers.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Calls action after delay seconds, in game time when scaled, else in real time.
	/// </summary>
	public static Coroutine WaitAndCall(this MonoBehaviour behaviour, Action action, float delay, bool scaled = true)
	{
		return behaviour.StartCoroutine(WaitAndCallRoutine(action, delay, scaled));
	}

	public static IEnumerator WaitAndCallRoutine(Action action, float delay, bool scaled = true)
	{
		if (scaled)
			yield return new WaitForSeconds(delay);
		else
			yield return new WaitForSecondsRealtime(delay);
		action();
	}

	/// <summary>
	/// Stops the coroutine held in coroutine, if any, and starts routine in its place.
	/// </summary>
	public static void StartCoroutineSafe(this MonoBehaviour behaviour, ref Coroutine coroutine, IEnumerator routine)
	{
		StopCoroutineSafe(behaviour, ref coroutine);
		coroutine = behaviour.StartCoroutine(routine);
	}

	public static void StopCoroutineSafe(this MonoBehaviour behaviour, ref Coroutine coroutine)
	{
		if (coroutine != null)
		{
			behaviour.StopCoroutine(coroutine);
			coroutine = null;
		}
	}

	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		return component != null ? component : gameObject.AddComponent<T>();
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		return component.gameObject.GetOrAddComponent<T>();
	}

	public static void SetLayerRecursive(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
			child.gameObject.SetLayerRecursive(layer);
	}

	public static void SetLayerRecursive(this GameObject gameObject, string layerName)
	{
		gameObject.SetLayerRecursive(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// Bounds enclosing every collider of the object and its children; empty at the object's position when it has none.
	/// </summary>
	public static Bounds GetAllColliderBounds(this GameObject gameObject)
	{
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		if (colliders.Length == 0)
			return new Bounds(gameObject.transform.position, Vector3.zero);
		Bounds bounds = colliders[0].bounds;
		for (int i = 1; i < colliders.Length; i++)
			bounds.Encapsulate(colliders[i].bounds);
		return bounds;
	}

	public static void ResetTransformation(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	public static void SetLocalPositionZ(this Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void SetPositionY(this Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}

	/// <summary>
	/// Coordinates of point seen from origin along the axes right, up and forward.
	/// </summary>
	public static Vector3 GetRelativePosition(this Vector3 origin, Vector3 right, Vector3 up, Vector3 forward, Vector3 point)
	{
		Vector3 offset = point - origin;
		return new Vector3(Vector3.Dot(offset, right), Vector3.Dot(offset, up), Vector3.Dot(offset, forward));
	}

	public static string ReplaceAtIndex(this string text, int index, string value)
	{
		return text.Remove(index, Math.Min(value.Length, text.Length - index)).Insert(index, value);
	}

	/// <summary>
	/// A sprite showing the whole texture, pivot at its centre.
	/// </summary>
	public static Sprite Create(this Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Number of bits set.
	/// </summary>
	public static int CountFlags(this uint flags)
	{
		int count = 0;
		for (; flags != 0; flags &= flags - 1)
			count++;
		return count;
	}
}
