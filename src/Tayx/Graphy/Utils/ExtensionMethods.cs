/*
 * Extension methods toggling the active state of listed GameObjects or of the GameObjects under UI
 * Images, each returning the list it received for chaining.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tayx.Graphy.Utils
{
	public static class ExtensionMethods
	{
		public static List<GameObject> SetAllActive( this List< GameObject > gameObjects, bool active )
		{
			foreach( GameObject go in gameObjects )
			{
				go.SetActive( active );
			}

			return gameObjects;
		}

		public static List< Image > SetOneActive( this List< Image > images, int active )
		{
			for( int i = 0 ; i < images.Count ; i++ )
			{
				// Only the image at index active stays shown; -1 or any out-of-range value hides
				// every image.
				images[ i ].gameObject.SetActive( i == active );
			}

			return images;
		}

		public static List< Image > SetAllActive( this List< Image > images, bool active )
		{
			foreach( Image go in images )
			{
				go.gameObject.SetActive( active );
			}

			return images;
		}
	}
}
