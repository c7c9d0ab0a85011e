// Stand-in for the Google Play plug-in's SA.Common.Pattern.Singleton: the scene's one component of a type, made on first use.
using UnityEngine;

namespace SA.Common.Pattern
{
	public static class Singleton<T> where T : MonoBehaviour
	{
		static T instance;

		// Cached while alive; a destroyed instance compares equal to null, so a new scene finds or makes a fresh one.
		public static T Instance
		{
			get
			{
				if (instance == null)
					instance = Object.FindObjectOfType<T>();
				if (instance == null)
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				return instance;
			}
		}
	}
}
