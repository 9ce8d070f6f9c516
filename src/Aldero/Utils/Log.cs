/*
 * Sends debug messages to the Unity console, but only in builds that define the LOG symbol.
 */
using UnityEngine;

namespace Aldero.Utils
{
	public static class Log
	{

		/// <summary>
		/// When LOG is undefined, the compiler drops each call and the evaluation of its arguments.
		/// </summary>
		[System.Diagnostics.Conditional("LOG")]
		public static void Debug (string text)
		{
			UnityEngine.Debug.Log (text);
		}

		[System.Diagnostics.Conditional("LOG")]
		public static void DebugFormat (string text, params  object[] args)
		{
			UnityEngine.Debug.LogFormat (text, args);
		}
	}
}
