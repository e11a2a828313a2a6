/*
 * UITooltipTarget forwards NGUI's OnTooltip message to the UITooltiper singleton, which either
 * shows its label with the target's text or hides itself. While shown, the tooltip follows the
 * pointer: each frame it converts the input position to world space through the UI camera.
 */
using UnityEngine;



public class UITooltipTarget : MonoBehaviour
{
	#region Fields - Mono serialized

	[SerializeField]
	private string _tooltipText = string.Empty;

	#endregion

	private void OnTooltip(bool show)
	{
		if (show)
		{
			UITooltiper.Instance.Show(_tooltipText);
		}
		else
		{
			UITooltiper.Instance.Hide();
		}
	}
}

public class UITooltiper : MonoSingleton<UITooltiper>
{
	#region Fields - Mono serialized

	[SerializeField]
	private Camera _uiCamera;

	[SerializeField]
	private UILabel _label;

	#endregion

	private Transform _transform;

	private void Start()
	{
		_transform = transform;

		Hide();
	}

	private void Update()
	{
		_transform.position = _uiCamera.ScreenToWorldPoint(AstroInput.mousePosition);
	}

	public void Show(string text)
	{
		_label.text = text;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
