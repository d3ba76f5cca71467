/*
 * On start, shifts the render queue of this object's material by renderingOrder from the shader's
 * default. When Recursive is set, it does the same for the direct children's materials.
 */
using UnityEngine;

public class RenderingHint : MonoBehaviour {
	public int renderingOrder = 0;
	public bool Recursive = true;
	// Use this for initialization
	void Start () {
		InitRendering(gameObject);
		
		if(Recursive) {
			for(int i=0; i<transform.childCount; i++) {
				InitRendering(transform.GetChild(i).gameObject);
			}
		}
	}
	
	private void InitRendering(GameObject gameObject) {
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if(renderer!=null) {
			Material mat = renderer.material;
			if(mat!=null) {
				InitRendering(mat);
				return;
			}
		}
	}
	
	private void InitRendering(Material mat) {
		// For example, a shader queue of 2000 with renderingOrder 5 gives 2005.
		mat.renderQueue = mat.shader.renderQueue + renderingOrder;
	}
}
