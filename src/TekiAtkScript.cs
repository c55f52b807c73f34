/*
 * Tracks whether the object tagged Player is inside this object's trigger collider, setting
 * playerInRange on enter and clearing it on exit.
 */
using UnityEngine;

public class TekiAtkScript : MonoBehaviour
{
  GameObject player;
  [HideInInspector]public bool playerInRange;

  void Awake() 
	{
    player = GameObject.FindGameObjectWithTag("Player");
  }

  void OnTriggerEnter(Collider other) 
	{
    if(other.gameObject == player) 
		{
      playerInRange = true;
    }
  }

  void OnTriggerExit(Collider other) 
	{
    if(other.gameObject == player) 
		{
      playerInRange = false;
    }
  }
}
