/*
 * Exposes one public Script_SpriteStudio_Root reference, set in the Inspector or by other code.
 */
using UnityEngine;

public class SSRootSetScript : MonoBehaviour {

	public Script_SpriteStudio_Root SSRoot;

}
