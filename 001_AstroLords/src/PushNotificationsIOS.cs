using UnityEngine;
using System.Runtime.InteropServices;

public class PushNotificationsIOS : MonoBehaviour {
#if UNITY_IPHONE

	[DllImport ("__Internal")]
	private static extern void _pushwooshSetListenerName (string listenerName);

	void Awake() {
		gameObject.name = name;
		DontDestroyOnLoad (this);
		_pushwooshSetListenerName(name);
	}
#endif
}
