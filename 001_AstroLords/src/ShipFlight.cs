using UnityEngine;
using System.Collections;

public class ShipFlight : MonoBehaviour 
{
	//iTween Path Generator is your friend!
	public Transform[] path;
	private Transform[] _CurPath;

	//Shows the line drawing of the iTween path in the editor
	public Color mycolor;

	//Change this if you want the player ship to go faster or slower through the path (fraction of the path per second)
	public float percentsPerSecond = 0.07f;
	
	//Will the player be moving?
	public bool moving = true;
	
	//Blowtorch GameObjects
	public GameObject[] blowtorches;
	public GameObject flash;
	
	private float currentPathPercent = 0.0f;
	private float startSpeed;
	private bool flashing;
	private Camera _currentCamera;
	
	
	void Start()
	{
		_currentCamera = GameObject.Find("Main Camera").camera;
		
		if(_currentCamera == null)
			Debug.LogError("Cannot find main camera in scene.");
		
		SetPath();
		
		currentPathPercent = 0.0f;
		startSpeed = percentsPerSecond;
		
		foreach(GameObject blowtorch in blowtorches)
		{
			if(blowtorch)
				blowtorch.gameObject.SetActive(true);
		}
	}
	
	
	void Update()
	{
		if(moving)
		{
			currentPathPercent += percentsPerSecond * Time.deltaTime;
			
			iTween.PutOnPath(gameObject, _CurPath, currentPathPercent);
			
			iTween.LookUpdate(gameObject, iTween.PointOnPath(path, currentPathPercent + 0.01f), 1.0f);
		}
		
		//Punch the Hell out of main camera if player goes super close to it
		if(Vector3.Distance(transform.position, _currentCamera.transform.position) < 5.0f)
			iTween.PunchPosition(_currentCamera.gameObject, iTween.Hash("time",2, "amount", new Vector3(3f,3f,3f)));

		if(currentPathPercent > 0.8 && !flashing)
		{
			percentsPerSecond = 0.08f;
		}
		if(currentPathPercent > 0.85 && !flashing)
		{
			percentsPerSecond = 0.18f;
			flashing = true;
			StartCoroutine(Flash());
		}
	}
	
	void OnDrawGizmos()
	{
		iTween.DrawPath(path, mycolor);
	}
	
	//Path to use
	void SetPath()
	{
		_CurPath = path;
	}
	
	IEnumerator Flash()
	{
		flash.SetActive(true);
		flash.GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(1.0f);
		currentPathPercent = 0.0f;
		percentsPerSecond = startSpeed;
		moving = false;
		yield return new WaitForSeconds(10.0f);
		moving = true;
		flashing = false;
		StopCoroutine("Flash");
	}
	
}
