/*
 * The cannon behaviour of a warship model. Starbase cannon models placed on a base carry none
 * (StarbaseWeaponsView removes it from them).
 */
using UnityEngine;

public class CannonActivity : MonoBehaviour
{
}
