using UnityEngine;

public class ChatManageUI : MonoBehaviour
{
}
