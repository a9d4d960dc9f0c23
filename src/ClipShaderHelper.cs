/*
 * Feeds a section plane to a material. Each frame, in edit mode too, it writes this transform's
 * forward direction and world height into _section_depth on the first shared material of Obj's
 * skinned mesh. It also draws a square in the scene view to mark the plane.
 */
using UnityEngine;

[ExecuteInEditMode][System.Serializable]
public class ClipShaderHelper : MonoBehaviour
{

	public Transform Obj;

	public Vector3 vec;

	public float size;

	public float w;

	public ClipShaderHelper() : base()
	{
		size = 50f;
	}

	public virtual  void OnDrawGizmos()
	{
		// Corners lie size units along up and right from the centre, so the default square is 100
		// units wide.
		Vector3  vector = transform.position + transform.up * size + transform.right * -1 * size;
		Vector3  vector2 = transform.position + transform.up * size + transform.right * size;
		Vector3  vector3 = transform.position + transform.up * -1 * size + transform.right * size;
		Vector3  vector4 = transform.position + transform.up * -1 * size + transform.right * -1 * size;
		Gizmos.DrawLine(vector, vector2);
		Gizmos.DrawLine(vector2, vector3);
		Gizmos.DrawLine(vector3, vector4);
		Gizmos.DrawLine(vector4, vector);
	}

	public virtual  void Update()
	{
		// vec mirrors the forward direction for viewing in the inspector.
		vec = transform.forward;
		(((SkinnedMeshRenderer) Obj.GetComponent(typeof(SkinnedMeshRenderer)))).sharedMaterials[0].SetVector("_section_depth", new Vector4(transform.forward.x, transform.forward.y, transform.forward.z, transform.position.y));
	}
}
