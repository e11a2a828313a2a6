using UnityEngine;

namespace AstroLords
{
    public class ProfileData
    {
    }
}
