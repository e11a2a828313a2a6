using UnityEngine;

namespace AstroLords.InternalMail
{
    public class MailLetterView : MonoBehaviour
    {
    }
}
