/*
 * Empty MonoBehaviour that adds no behaviour of its own.
 */
using UnityEngine;

public class DragDropContainer : MonoBehaviour { }
