using UnityEngine;

namespace AstroLords.Quests
{
    public class QuestsController
    {
    }
}
