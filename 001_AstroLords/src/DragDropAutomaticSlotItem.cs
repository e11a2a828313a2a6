/*
 * An empty component; DragDropSlotItem checks whether a drop target carries it.
 */
using AstroLords.Domain;
using AstroLords.Tutorial;
using AstroLords;
using UnityEngine;

public class DragDropAutomaticSlotItem : MonoBehaviour
{
}
