/*
 * Waiting overlay: ShowWaiting activates the object, its blackout and a dots indicator that is
 * created from a prefab on first use and reactivated afterwards. Hide deactivates the dots and the
 * object.
 */
using Astrolords.Datatypes;
using UnityEngine;

public class WaitingArrowWithBlackout : MonoBehaviour
{
	[SerializeField]
	private UISprite _blackout;

	[SerializeField]
	private GameObject _dotsPrefab;
	private GameObject _dotsGameObject;

	[SerializeField]
	private GameObject _objectToHandle;

	[SerializeField]
	private UIWidget _parentWidget;

	[SerializeField]
	private UIPanel _panel;

	[SerializeField]
	private Vector3 _dotsScale = Vector3.one;

	void Update()
	{
	}

	public void ShowWaiting()
	{
		if (_dotsGameObject != null)
		{
			_dotsGameObject.SetActive(true);
		}
		else if (_dotsPrefab != null)
		{
			_dotsGameObject = NGUITools.AddChild(gameObject, _dotsPrefab);
			_dotsGameObject.transform.localScale = _dotsScale;
		}

		if (_blackout != null)
		{
			_blackout.gameObject.SetActive(true);
		}

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		if (_dotsGameObject != null)
		{
			_dotsGameObject.SetActive(false);
		}

		// Unity's overloaded equality treats a destroyed component as null, so a hide arriving
		// after destruction skips the deactivation.
		if (this != null && gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The two-argument overload lets Hide be passed as a response callback; both arguments are
	/// ignored.
	/// </summary>
	public void Hide(CommandData responseData, CommandData requestData)
	{
		Hide();
	}

	public bool IsShown
	{
		get { return gameObject.activeSelf; }
	}


	public void LateUpdate()
	{
		if (_parentWidget == null || _panel == null)
		{
			return;
		}

		// The tracked object is switched off here once its parent widget's center is no longer
		// visible in the panel, and is never switched back on.
		if (_objectToHandle != null && !_panel.IsVisibleByCenter(_parentWidget) && _objectToHandle.activeSelf)
		{
			_objectToHandle.SetActive(false);
		}
	}
}
