using UnityEngine;

namespace AstroLords.Domain
{
    public class StatInfo
    {
    }
}
