/*
 * The model of one starbase cannon, placed in one of the starbase's weapon slots.
 */
using UnityEngine;

public class StarbaseWeaponView : MonoBehaviour
{
}
