/*
 * Gives each MonoBehaviour type T a lazily found shared instance. The first Instance read searches
 * the scene for an active T and caches it, logging an error if none exists.
 */
using System;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (SingletonMonoBehaviour<T>.instance == null)
			{
				SingletonMonoBehaviour<T>.instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
				if (SingletonMonoBehaviour<T>.instance == null)
				{
					UnityEngine.Debug.LogError(typeof(T) + "is nothing");
				}
			}
			return SingletonMonoBehaviour<T>.instance;
		}
	}
}
