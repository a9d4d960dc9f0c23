// Stand-in for Unity's UnityEngine.SceneManagement. Three files of src import the namespace and use nothing
// from it (scenes are switched through the game's own SceneController), so only the namespace is given.
// No Scene struct is declared: it would make the game's own enum Scene ambiguous in those files.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
