/*
 * After all Update calls, moves this object to the player's on-screen position, converting through
 * the 3D camera and then the UI camera, with z set to 0.
 */
using UnityEngine;

public class PlayerHpBarScript : MonoBehaviour {

	//参照するオブジェクト
	public Transform	PlayerTF;
	public Camera		UICamera;
	public Camera		D3Camera;
	private Vector3		mPos;

	void LateUpdate()
	{
		//3Dカメラ上のプレイヤー位置をUIカメラの座標に変換
		mPos = D3Camera.WorldToScreenPoint( PlayerTF.position );
		mPos = UICamera.ScreenToWorldPoint( mPos );
		transform.position = new Vector3( mPos.x, mPos.y, 0.0f );
	}
}
