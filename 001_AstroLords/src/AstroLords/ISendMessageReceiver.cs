/*
 * Exposes a UnityEngine GameObject through a property named receiver.
 */
using UnityEngine;

namespace AstroLords
{
	public interface ISendMessageReceiver
	{
		GameObject receiver
		{
			get;
		}
	}
}
