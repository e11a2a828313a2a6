/*
 * Animates a panel in and out with iTween. While animating, the panel sits on the "GUIAnim" layer
 * under a 3D camera, and it returns to "GUI" when the show animation completes. A darkening
 * overlay is optionally cloned under the 2D camera on enable and destroyed on disable.
 */
using UnityEngine;

public class Anim3D : MonoBehaviour {

	public GameObject cam3D;
	public GameObject cam2D;
	public GameObject darker;
	GameObject darker_clone;
	public bool use_darker=true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// The 3D camera is placed 3 units behind the panel along z, rotation and scale are reset, and
	/// the panel then rotates from 90° on x and scales from 0.6 over 0.4 s.
	/// </summary>
	void OnEnable()
	{
		CallChangeTo3DGUI();
		cam3D.transform.position=transform.position+ new Vector3(0,0,-3);
		transform.rotation=Quaternion.identity;
		transform.localScale=Vector3.one;
		iTween.RotateFrom(this.gameObject,iTween.Hash("x",90,"time",.4,"oncomplete","CallChangeToGUI","easetype","linear"));
		iTween.ScaleFrom(gameObject,iTween.Hash("x",.6,"y",.6,"z",.6,"easetype","linear","time",.4));
		if (use_darker) {
			darker_clone= ClassUtils.Instantiate(darker,transform.position, cam2D.transform.rotation,false) as GameObject;
			darker_clone.SetActive(true);
			ClassExtensions.SetParent(darker_clone,cam2D);
			darker_clone.transform.localScale=new Vector3(1,1,1);
			
			darker_clone.transform.position=gameObject.transform.position;
			Transform parentTransform=darker_clone.GetComponentInChildren<Transform>();
			// The overlay is nudged 0.1 along its local z, putting it just behind the panel.
			darker_clone.transform.Translate(new Vector3(0,0,0.1f));
		}
	}
	void OnDisable()
	{
		if (use_darker) {
			Destroy(darker_clone);
		}
	}
	
	void CallChangeToGUI()
	{
		gameObject.layer=LayerMask.NameToLayer("GUI");
		ChangeLayersRecursively(this.transform,"GUI");
	}
	
	void CallChangeTo3DGUI()
	{
		gameObject.layer=LayerMask.NameToLayer("GUIAnim");
		ChangeLayersRecursively(this.transform,"GUIAnim");
		
	}
	/// <summary>
	/// Only children are visited, so callers set the root object's layer themselves.
	/// </summary>
	void ChangeLayersRecursively(Transform trans,string name)
	{
		foreach( Transform child in trans )
		{
			child.gameObject.layer=LayerMask.NameToLayer(name);
			ChangeLayersRecursively(child,name);
		}
	}
	
	/// <summary>
	/// Reverses the show animation over 0.3 s, then deactivates the object, which triggers
	/// OnDisable and destroys the overlay.
	/// </summary>
	public void Hide()
	{
		CallChangeTo3DGUI();
		iTween.RotateTo(this.gameObject,iTween.Hash("x",90,"time",.3,"easetype","linear","oncomplete","Deactivate"));
		iTween.ScaleTo(gameObject,iTween.Hash("x",.6,"y",.6,"z",.6,"easetype","linear","time",.3));
	}
	void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
