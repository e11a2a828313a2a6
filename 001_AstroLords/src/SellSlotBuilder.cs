/*
 * A base builder for sell slots, whose Build does nothing unless a subclass overrides it.
 */
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.UI.Shop.Popup;


public class SellSlotBuilder : UIBuilder
{
	public virtual void Build(SellSlotInfo  lotInfo)
	{
		
	}
}
