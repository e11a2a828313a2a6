using UnityEngine;

public class ChatView : MonoBehaviour
{
}
