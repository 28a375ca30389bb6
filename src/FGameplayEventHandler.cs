/*
 * Per-object hub for gameplay events: other code raises Collect, Kill or Replace through the On
 * methods, which pass the given object to every subscriber and do nothing when none are attached.
 * On Start it registers with the object manager's release event so that ClearHandlers drops every
 * subscriber when the object is released.
 */
using System;
using UnityEngine;

public class FGameplayEventHandler : MonoBehaviour
{
    public event FGameplayEventHandler.EventHandlerObject Collect;

    public void OnCollect(GameObject o)
    {
        if (this.Collect != null)
        {
            this.Collect(o);
        }
    }

    public event FGameplayEventHandler.EventHandlerObject Kill;

    public void OnKill(GameObject o)
    {
        if (this.Kill != null)
        {
            this.Kill(o);
        }
    }

    public event FGameplayEventHandler.EventHandlerObject Replace;

    public void OnReplace(GameObject o)
    {
        if (this.Replace != null)
        {
            this.Replace(o);
        }
    }

    private void Start()
    {
        FObjectManagerEventHandler eventHandler = FObjectManager.GetEventHandler(base.gameObject);
        if (eventHandler != null)
        {
            eventHandler.ReleaseObject += new FObjectManagerEventHandler.EventHandler(this.ClearHandlers);
        }
    }

    public void ClearHandlers()
    {
        // Assigning null inside the class removes all subscribers at once, whoever added them.
        this.Collect = null;
        this.Kill = null;
        this.Replace = null;
    }

    public delegate void EventHandler();

    public delegate void EventHandlerObject(GameObject o);
}
