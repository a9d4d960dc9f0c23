// Stand-in for the Unity engine's UI containers, which live in namespace UnityEngine: CanvasGroup (alpha,
// interactable, blocksRaycasts, which the UI controls here respect for a click) and Canvas (its sorting).
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		float _alpha = 1f;
		public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public sealed class Canvas : Behaviour
	{
		public bool overrideSorting;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}
}
