/*
 * Popup handler contract that exposes its Unity GameObject and an OnClose callback.
 */
using UnityEngine;

namespace AstroLords.UI
{
	public interface IPopUpHandler
	{
		GameObject gameObject { get; }
		void OnClose();
	}
}
