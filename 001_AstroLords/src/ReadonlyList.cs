/*
 * Wraps a List<T> without copying it and offers enumeration, count, membership and indexed reads
 * but no writes. Changes made to the wrapped list show through.
 */
using System.Collections.Generic;

public class ReadonlyList<T> : IEnumerable<T>
{
    private List<T> _list;

    public ReadonlyList(List<T> list)
    {
        _list = list;
    }
	
	#region IEnumerable implementation

	IEnumerator<T> IEnumerable<T>.GetEnumerator ()
	{
		return _list.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
	{
		return _list.GetEnumerator();
	}
	
	#endregion
		
    public int Count { get { return _list.Count; } }
	
    public T GetValue(int i)
	{
		// Same as the indexer; an out-of-range index throws as List<T> does.
		return _list[i];
	}

    public bool Contains(T item)
    {
        return _list.Contains(item);
    }

    public T this[int ind]
    {
        get { return _list[ind]; }
    }
}
