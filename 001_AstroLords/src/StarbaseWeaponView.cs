/*
 * The model of one starbase cannon, placed in a cannon slot of a starbase (on the base and in
 * battle).
 */
using UnityEngine;

public class StarbaseWeaponView : MonoBehaviour
{
}
