// Stand-in for Unity's scene manager: the named scene is built by the host at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Engine.RequestScene(sceneName);
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation { }
}
