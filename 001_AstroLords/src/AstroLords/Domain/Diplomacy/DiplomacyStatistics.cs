using UnityEngine;

namespace AstroLords.Domain.Diplomacy
{
    public class DiplomacyStatistics
    {
    }
}
