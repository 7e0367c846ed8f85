/*
 * Runs an open/close cycle through an Animator bool named "open" and four UnityEvents; isOpen
 * makes a repeated Open or Close do nothing. With enableOnOpen the object is activated in Open but
 * deactivated only in Closed, so Close leaves it visible until something calls Closed.
 */
using UnityEngine;
using UnityEngine.Events;

public class OpenAndClose : MonoBehaviour
{
    [SerializeField] protected Animator animator;
    public UnityEvent onOpen, onOpened, onClose, onClosed;
    public bool enableOnOpen;

    protected bool isOpen;
    public Animator Animator
    {
        get
        {
            // Fetched lazily, so an unassigned field falls back to an Animator on the same object;
            // with none, Open and Close skip the animation.
            if(animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public virtual void Open()
    {
        if(isOpen)
        {
            return;
        }



        if(enableOnOpen && !gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        onOpen?.Invoke();
        if (Animator != null)
        {
            Animator.SetBool("open", true);
        }

        isOpen = true;
    }

    public virtual void Opened()
    {
        onOpened?.Invoke();
    }

    public virtual void Close()
    {
        if (!isOpen)
        {
            return;
        }

        if (Animator != null)
        {
            Animator.SetBool("open", false);
        }

        isOpen = false;
        onClose?.Invoke();
    }

    public virtual void Closed()
    {
        onClosed?.Invoke();
        if (enableOnOpen && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
