/*
 * Page in a nested menu that can own an ordered list of sub-pages, at most one open at a time as
 * tracked by currentSubPage. Enabling or disabling the object opens or closes the page. While
 * open, a page listens to its sub-pages' events: opening one directly makes the parent switch to
 * it, closing the current one advances to the next, and moving past either end of the list closes
 * the parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIPager : MonoBehaviour
{
    [System.Serializable]
    public class UIPagerEvent : UnityEvent<UIPager> { }
    public UIPagerEvent pageOpened, pageClosed;

    [Tooltip("If true, this page will automatically enable this gameObject when opened and disable it when closed - Tip: Disable this for parent pages, enable for child pages")]
    [Header("Page")]
    public bool enableOnOpen = true;

    [SerializeField] private bool open;
    public bool Open
    {
        get
        {
            return open;
        }

        set
        {
            // Only a real change acts, so setting Open to its current value raises no events.
            if (value != open)
            {
                if (value)
                {
                    OpenPage();
                }

                else
                {
                    ClosePage();
                }
            }
        }
    }

    [Header("Sub-Pages")]
    public List<UIPager> subPages;
    public int currentSubPage = -1;
    public int startingSubPage = 0;
    public bool resetSubPageOnOpen = true;
    bool awake;

    public UnityEvent subPageChanged;


    public virtual void OpenPage()
    {
        if (!open)
        {
            // open is set before SetActive(true), so the OnEnable that activation triggers calls
            // OpenPage again and finds the page already open.
            open = true;
            pageOpened.Invoke(this);

            if (enableOnOpen && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // The starting sub-page opens on the first open, and on every open when
            // resetSubPageOnOpen is set; ClosePage leaves currentSubPage at -1, so with the flag
            // off a reopen shows no sub-page until one is chosen.
            if (!awake || resetSubPageOnOpen)
            {
                awake = true;
                if (subPages != null && subPages.Count > 0 && startingSubPage >= 0 && startingSubPage < subPages.Count)
                {
                    OpenSubPage(startingSubPage);
                }
            }

            if (subPages != null && subPages.Count > 0)
            {
                RegisterSubPages(true);
            }
        }
    }
    public virtual void ClosePage()
    {
        if (open)
        {
            open = false;
            pageClosed.Invoke(this);

            // Unhooked before OpenSubPage(-1) closes the sub-pages, so their pageClosed events no
            // longer reach this page.
            if (subPages != null && subPages.Count > 0)
            {
                RegisterSubPages(false);
            }

            if (enableOnOpen && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }

            OpenSubPage(-1);
        }
    }


    public virtual void NextSubPage()
    {
        OpenSubPage(currentSubPage + 1);
    }
    public virtual void PreviousSubPage()
    {
        OpenSubPage(currentSubPage - 1);
    }
    public virtual void OpenSubPage(UIPager subPage)
    {
        int index = subPages.IndexOf(subPage);
        if (index != -1)
        {
            OpenSubPage(index);
        }
    }
    public virtual void OpenSubPage(int subPageNumber)
    {
        // currentSubPage is updated before the loop, so the pageOpened and pageClosed handlers see
        // it already matching and do not recurse. Example with three sub-pages and currentSubPage
        // 2: NextSubPage asks for 3, all three close, 3 is out of range, so currentSubPage becomes
        // -1 and this page closes too.
        if (currentSubPage != subPageNumber)
        {
            currentSubPage = subPageNumber;

            for (int x = 0; x < subPages.Count; x++)
            {
                if (x == currentSubPage)
                {
                    subPages[x].OpenPage();

                }
                else
                {
                    subPages[x].ClosePage();
                }
            }

            if (currentSubPage >= 0 && currentSubPage < subPages.Count)
            {
                subPageChanged?.Invoke();
            }

            else
            {
                currentSubPage = -1;
                ClosePage();
            }
        }
    }


    protected virtual void RegisterSubPages(bool register)
    {
        if (subPages != null)
        {
            foreach (UIPager subPage in subPages)
            {
                if (subPage != null)
                {
                    if (register)
                    {
                        subPage.pageOpened.AddListener(OnSubPageOpened);
                        subPage.pageClosed.AddListener(OnSubPageClosed);
                    }

                    else
                    {
                        subPage.pageOpened.RemoveListener(OnSubPageOpened);
                        subPage.pageClosed.RemoveListener(OnSubPageClosed);
                    }
                }
            }
        }
    }
    protected virtual void OnSubPageOpened(UIPager subPage)
    {
        int index = subPages.IndexOf(subPage);

        // Runs when a sub-page is opened from outside, for example by enabling it; the parent
        // switches to it and closes its siblings.
        if (index != currentSubPage)
        {
            OpenSubPage(index);
        }
    }
    protected virtual void OnSubPageClosed(UIPager subPage)
    {
        // Only closing the current sub-page matters; it advances to the next, and closing the last
        // one closes this page.
        if (subPages.IndexOf(subPage) == currentSubPage)
        {
            NextSubPage();
        }
    }



    protected virtual void Start()
    {
        // awake is already set if OnEnable's OpenPage ran first; this covers a page whose
        // serialized open was true, where that OpenPage did nothing, so its sub-pages are also
        // registered here while it is open.
        if (!awake)
        {
            awake = true;
            if (subPages != null && subPages.Count > 0 && startingSubPage >= 0 && startingSubPage < subPages.Count)
            {
                OpenSubPage(startingSubPage);
            }

            if (open && subPages != null && subPages.Count > 0)
            {
                RegisterSubPages(true);
            }
        }
    }
    protected virtual void OnEnable()
    {
        OpenPage();
    }
    protected virtual void OnDisable()
    {
        ClosePage();
    }
}
