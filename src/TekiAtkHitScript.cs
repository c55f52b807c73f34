/*
 * Enemy attack hitbox that removes itself after del_time. HitFlg limits it to one damage call to
 * the Player. Touching ground or a ball calls the owner's Dash_Butukaru and removes it at once.
 */
using UnityEngine;

public class TekiAtkHitScript : MonoBehaviour {

	private bool HitFlg;
	private double Damage;
	private GameObject OyaObj;

	public void SetAtkHit (double dame, float del_time, GameObject oya_obj) {
		Damage = dame;
		HitFlg = false;
		OyaObj = oya_obj;
		Destroy(gameObject, del_time);
	}

	public void OnTriggerEnter (Collider other) {
		if (other.gameObject.CompareTag("Player")) {
			if (HitFlg) {
				return;
			}

			PlayerScript PSc = other.GetComponent<PlayerScript>();
			if (PSc != null) {
				HitFlg = true;
				PSc.HpChange(-Damage, true, gameObject.transform.position);
			}
		} else if (other.gameObject.CompareTag("GroundTag") || other.gameObject.CompareTag("TamaTag")) {
			OyaObj.GetComponent<TekiScript>().Dash_Butukaru();
			Destroy(gameObject);
		}
	}
}
