/*
 * Base for one page of profile items: it counts added items and tells its parent once the page
 * reaches capacity. Init must run before AddItem or RepositionContent.
 */
using UnityEngine;
using AstroLords.Cards;

public class ProfilePage : MonoBehaviour
{
	protected int _itemCount;
	[SerializeField]
	protected int _maxItemCount = 12;

	public PageBehaviour _parent;
	private UITable _table;

	public int ItemCount
	{
		get { return _itemCount; }
	}


	public virtual void Init(PageBehaviour parent)
	{
		_parent = parent;
		_itemCount = 0;
		_table = this.gameObject.GetComponent<UITable>();
	}

	public virtual void AddItem(object item)
	{
		// The pre-increment fires PageFilled exactly once, when the count reaches the cap, for
		// example on the 12th item with the default.
		if (++_itemCount == _maxItemCount)
		{
			_parent.PageFilled();
		}
	}

	public void RepositionContent()
	{
		_table.Reposition();
	}
}
