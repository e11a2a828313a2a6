using UnityEngine;

namespace AstroLords.Clans
{
    public class ClanModel
    {
    }
}
