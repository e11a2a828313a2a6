/*
 * Prompts for a photo, waits for either chooser's success event, then scales the image and reports
 * a validity flag and file URI once to the stored callback.
 */
using UnityEngine;

public static class PicturePicker
{
	/// <summary>
	/// Holds only the latest caller; a second DoPick before a result replaces the first.
	/// </summary>
	private static System.Action<bool, string> _onResponse;

	public static void DoPick(System.Action<bool, string> onResponse)
	{
		_onResponse = onResponse;
		EtceteraAndroid.promptToTakePhoto("photo.jpg");
		EtceteraAndroidManager.albumChooserSucceededEvent += OnImageChoosed;
		EtceteraAndroidManager.photoChooserSucceededEvent += OnImageChoosed;
	}

	private static void OnImageChoosed(string path)
	{
		Debug.Log("OnImageChoosed, path=" + path);
		// Both events are dropped so a later pick doesn't call this handler twice.
		EtceteraAndroidManager.albumChooserSucceededEvent -= OnImageChoosed;
		EtceteraAndroidManager.photoChooserSucceededEvent -= OnImageChoosed;

		EtceteraAndroid.scaleImageAtPath(path, 1.0f);
		if (_onResponse != null)
		{
			_onResponse(PathValid(path), "file:///" + path);
		}
		_onResponse = null;
	}

	private static bool PathValid(string path)
	{
		// Any path under four characters, such as "a.j", is reported as unusable.
		return (path.Length >= 4);
	}
}
