using UnityEngine;

namespace AstroLords.InternalMail
{
    public class MailPopupView : MonoBehaviour
    {
    }
}
