/*
 * Replaces the raycaster's sort order priority with the inspector-set priority field.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomGraphicRaycaster : GraphicRaycaster
{
	public int priority;

	public override int sortOrderPriority
	{
		get
		{
			return this.priority;
		}
	}
}
