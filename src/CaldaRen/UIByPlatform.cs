/*
 * Provides a float Remap extension that maps a value linearly between ranges, and a UIByPlatform
 * component whose OnEnable is empty.
 */
using UnityEngine;
using Rewired;

namespace CaldaRen
{
	public static class ClassExtensions {
		public static float Remap (this float n, float a, float b, float c, float d)
		{
			return ((n-a)*(d-c))/(b-a) + c;
		}
	}

	public class UIByPlatform : MonoBehaviour
    {
        void OnEnable()
        {
        }
	}
}
