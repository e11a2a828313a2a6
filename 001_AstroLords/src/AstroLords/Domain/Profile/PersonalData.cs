using UnityEngine;

namespace AstroLords.Domain.Profile
{
    public class PersonalData
    {
    }
}
