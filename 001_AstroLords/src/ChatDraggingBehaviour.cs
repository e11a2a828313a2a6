using UnityEngine;

public class ChatDraggingBehaviour : MonoBehaviour
{
}
