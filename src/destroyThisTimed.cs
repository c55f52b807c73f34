/*
 * Destroys its GameObject destroyTime seconds after Start runs.
 */
using System;
using UnityEngine;

public class destroyThisTimed : MonoBehaviour
{
	public float destroyTime;

	private void Start()
	{
		Destroy(gameObject, destroyTime);
	}
}
