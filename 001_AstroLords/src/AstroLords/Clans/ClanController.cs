using UnityEngine;

namespace AstroLords.Clans
{
    public static class ClanController
    {
    }
}
