/*
 * Turns a mouse press and drag into a stick position: the offset from the press point is divided
 * by Radius and clamped on each axis.
 */
using UnityEngine;

//画面タッチで動くバーチャルスティック
public class Joystick : MonoBehaviour
{
	public Vector2 Position;	//各軸 -1～1
	public bool TouchFlg;		//タッチされた（PlayerScriptが発射したら戻す）

	private const float Radius = 150f;	//この距離スライドで最大
	private bool DragFlg;
	private Vector2 StartPos;

	void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			TouchFlg = true;
			DragFlg = true;
			StartPos = Input.mousePosition;
		}
		if (DragFlg && Input.GetMouseButton(0)) {
			// Example: 75 px right and 300 px up gives (0.5, 2), which is clamped to (0.5, 1).
			Vector2 d = ((Vector2)Input.mousePosition - StartPos) / Radius;
			Position = new Vector2(Mathf.Clamp(d.x, -1f, 1f), Mathf.Clamp(d.y, -1f, 1f));
		}
		if (Input.GetMouseButtonUp(0)) {
			OnEndDrag();
		}
	}

	public void OnEndDrag()
	{
		DragFlg = false;
		Position = Vector2.zero;
	}
}
