/*
 * Base component for paged profile content. Pages are instantiated from a prefab as children,
 * placed at a fixed local position and added to a list. Navigation methods pick an index into that
 * list, clamp it to its bounds and call RefreshPage. RefreshPage shows only the current page, sets
 * the 1-based page label and repositions the page's content. Subclasses can override how pages are
 * created, filled and cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageBehaviour : MonoBehaviour
{
    [SerializeField]
    protected ProfilePage _pagePrefab;

    [SerializeField]
    protected List<ProfilePage> _pages;

    protected ProfilePage _currentPage;

    [SerializeField]
    protected UILabel            _currentPageNumberLabel;
    protected int            _currentPageNumber;

    [SerializeField]
    protected Vector3       _pagePosition = new Vector3(0, 0, 0);

    protected virtual void checkNewPage()
    {
        _currentPageNumber++;
        _currentPage = CreatePage();
    }

    protected virtual ProfilePage CreatePage()
    {
        ProfilePage page = NGUITools.
                          AddChild(gameObject, 
                                   _pagePrefab.gameObject,
                                   false).GetComponent<ProfilePage>();

        // Pages are named from the counter at creation time, for example "page2".
        page.gameObject.name = "page" + _currentPageNumber.ToString();
        page.gameObject.transform.localPosition = _pagePosition;
        // The page is given this behaviour so it can report back, for example through PageFilled.
        page.Init(this);
        _pages.Add(page);
        return page;
    }

    public virtual void PageFilled()
    {
        _currentPage = CreatePage();
    }

    protected virtual void ClearPages()
    {
        for (int a = 0; a < _pages.Count; a++)
        {
            // Destroys every page object and resets the counter, so the next page created is named
            // from 0 again.
            Destroy(_pages[a].gameObject);
        }
        _currentPage = null;
        _pages.Clear();
        _currentPageNumber = 0;
    }
    //BUTTONS
    public void OnNextPageClick()
    {
        // The post-increment compares the old index. If it was already the last page, the index is
        // moved back to the last page, so Next stops at the end.
        if (_currentPageNumber++ == _pages.Count - 1)
        {
            _currentPageNumber = _pages.Count - 1;
        }
       
        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }

    public void OnPreviousPageClick()
    {
        // Same pattern as Next: from page 0 the decrement is undone, so Previous stops at the
        // first page.
        if (_currentPageNumber-- == 0)
        {
            _currentPageNumber = 0;
        }
        
        _currentPage = _pages[_currentPageNumber];
        RefreshPage(); 
    }

    public void OnLastPageClick()
    {
        _currentPageNumber = _pages.Count - 1;
        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }

    public void OnFirstPageClick()
    {
        _currentPageNumber = 0;
        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }

    public void GoToPage(int index)
    {
        // Takes a 1-based page number. After the decrement, an index equal to the page count
        // selects the last page, and anything beyond that or below 0 is ignored.
        index--;
        if (index > _pages.Count || index < 0)
            return;
        
        if (index == _pages.Count)
        {
            _currentPageNumber = _pages.Count - 1;
        }
        else
        {
            _currentPageNumber = index;
        }

        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }

    protected virtual void RefreshPage()
    {
        for (int a = 0; a < _pages.Count; a++)
        {
            _pages[a].gameObject.SetActive(false);
        }

        // The label shows the 1-based number; index 0 reads "1".
        _currentPageNumberLabel.text = (_currentPageNumber + 1).ToString();
        _currentPage.gameObject.SetActive(true);

        _currentPage.RepositionContent();
    }
}
