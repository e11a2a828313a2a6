/*
 * Builds a rotation matrix from the inspector Euler angles once, at start, and passes it to the
 * line renderer's material shader as _RotationMatrix.
 */
using UnityEngine;

public class ArrowUV : MonoBehaviour {

 	public Vector3 eulerAngles;
 	 
 	private LineRenderer mf;
 	private Quaternion rotation;
 	 
 	void Start () {
 		mf = GetComponent<LineRenderer>();
 		rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
 		Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, rotation, new Vector3(1,1,1));
 		mf.renderer.material.SetMatrix("_RotationMatrix", m);
 	}
 	// Update is called once per frame
 	void Update () {
 		 
 	}
}
