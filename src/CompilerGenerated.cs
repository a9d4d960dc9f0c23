using UnityEngine;
using UnityEngine.UI;

// The callable types that the UnityScript compiler made for this game: one per function signature.
namespace CompilerGenerated
{
	// function(): void
	public delegate void xn();
	// function(Slider): void
	public delegate void xp(Slider slider);
	// function(): void, the fade callbacks of SceneController.SetScene
	public delegate void xr();
	// function(GameObject): void
	public delegate void xv(GameObject go);
	// function(Vector3): void
	public delegate void xw(Vector3 position);
}
