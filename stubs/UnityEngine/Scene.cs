// Stands in for the Unity engine's SceneManager and AsyncOperation.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }

		// Called at the end of each frame: loading reaches 0.9 after one frame, then activates once allowed.
		internal void Tick()
		{
			if (isDone) return;
			if (progress < 0.9f) { progress = 0.9f; return; }
			if (!allowSceneActivation) return;
			progress = 1f;
			isDone = true;
			Host.LoadScene(scene);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { scene = sceneName };
			Host.loading.Add(op);
			return op;
		}
	}
}
