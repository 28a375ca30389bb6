/*
 * Watches a set of objects and sends a message once enough of them have died or been collected.
 * Start copies the non-null entries of Objects into a working list and subscribes to each object's
 * gameplay event handler according to TriggerMode. Killed or Collected removes the reported
 * object, and CheckComplete then updates Progress. When CompleteCount is reached, it instead sends
 * RecipientMethod, disables itself and unsubscribes. Replace events count the same as the chosen
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FGameplayEventAggregator : MonoBehaviour
{
    protected List<GameObject> mObjects;

    /// <summary>
    /// Number of non-null objects watched at Start; Count subtracts the ones still in the list,
    /// giving how many have triggered.
    /// </summary>
    protected int mOriginalCount;

    protected float mProgress;

    public GameObject[] Objects;

    public GameObject Recipient;

    public string RecipientMethod;

    public FGameplayEventAggregator.TriggerModes TriggerMode;

    /// <summary>
    /// Completion threshold; zero or less completes on the first event that reaches CheckComplete.
    /// </summary>
    public int CompleteCount;

    public int Count
    {
        get
        {
            return this.mOriginalCount - this.mObjects.Count;
        }
    }

    public float Progress
    {
        get
        {
            return this.mProgress;
        }
    }

    private void Start()
    {
        this.mObjects = new List<GameObject>();
        for (int i = 0; i < this.Objects.Length; i++)
        {
            if (this.Objects[i] != null)
            {
                this.mObjects.Add(this.Objects[i]);
            }
        }
        this.mOriginalCount = this.mObjects.Count;
        for (int j = 0; j < this.mObjects.Count; j++)
        {
            switch (this.TriggerMode)
            {
                case FGameplayEventAggregator.TriggerModes.Death:
                    {
                        FGameplayEventHandler deathHandler = FUtil.GetOrCreateGameplayEventHandler(this.mObjects[j]);
                        if (deathHandler != null)
                        {
                            deathHandler.Kill += new FGameplayEventHandler.EventHandlerObject(this.Killed);
                            // Replace is wired to the same handler, so a replaced object counts as
                            // killed.
                            deathHandler.Replace += new FGameplayEventHandler.EventHandlerObject(this.Killed);
                        }
                        break;
                    }
                case FGameplayEventAggregator.TriggerModes.Collect:
                    {
                        FGameplayEventHandler collectHandler = FUtil.GetOrCreateGameplayEventHandler(this.mObjects[j]);
                        if (collectHandler != null)
                        {
                            collectHandler.Collect += new FGameplayEventHandler.EventHandlerObject(this.Collected);
                            collectHandler.Replace += new FGameplayEventHandler.EventHandlerObject(this.Collected);
                        }
                        break;
                    }
            }
        }
        this.mProgress = 0f;
    }

    private void Update()
    {
    }

    private void CheckComplete()
    {
        // Example with 5 objects and CompleteCount 3: after two removals Progress is 2/3, about
        // 0.67; the third sends the message and sets Progress to 1.
        if (this.mOriginalCount - this.mObjects.Count >= this.CompleteCount)
        {
            if (this.Recipient != null)
            {
                // When Recipient is unset, the message goes to this aggregator's own object.
                this.Recipient.SendMessage(this.RecipientMethod);
            }
            else
            {
                base.gameObject.SendMessage(this.RecipientMethod);
            }
            base.enabled = false;
            // Handlers are plain delegates that disabling does not stop, so unsubscribing is what
            // keeps later events from counting again.
            this.RemoveHandlers();
            this.mProgress = 1f;
            return;
        }
        if (this.CompleteCount > 0)
        {
            this.mProgress = (float)(this.mOriginalCount - this.mObjects.Count) / this.CompleteCount;
        }
    }

    private void OnDestroy()
    {
        this.RemoveHandlers();
    }

    // Takes this off the events of the watched objects, which outlive its completion and itself
    private void RemoveHandlers()
    {
        // Walks Objects rather than mObjects so objects already removed are unsubscribed too;
        // removing a delegate that was never added has no effect.
        for (int i = 0; i < this.Objects.Length; i++)
        {
            FGameplayEventHandler handler = this.Objects[i] != null ? this.Objects[i].GetComponent<FGameplayEventHandler>() : null;
            if (handler != null)
            {
                handler.Kill -= new FGameplayEventHandler.EventHandlerObject(this.Killed);
                handler.Collect -= new FGameplayEventHandler.EventHandlerObject(this.Collected);
                handler.Replace -= new FGameplayEventHandler.EventHandlerObject(this.Killed);
                // Both handlers are removed from Replace because which one was added depended on
                // TriggerMode.
                handler.Replace -= new FGameplayEventHandler.EventHandlerObject(this.Collected);
            }
        }
    }

    public void Killed(GameObject o)
    {
        // Ignores calls that do not match the active mode, so a Killed call in Collect mode
        // changes nothing.
        if (this.TriggerMode != FGameplayEventAggregator.TriggerModes.Death)
        {
            return;
        }
        // Remove returns false for objects not in the list or already removed; CheckComplete still
        // runs but the count does not change.
        this.mObjects.Remove(o);
        this.CheckComplete();
    }

    public void Collected(GameObject o)
    {
        if (this.TriggerMode != FGameplayEventAggregator.TriggerModes.Collect)
        {
            return;
        }
        this.mObjects.Remove(o);
        this.CheckComplete();
    }

    /// <summary>
    /// Chooses which gameplay events count toward completion.
    /// </summary>
    public enum TriggerModes
    {
        Death,

        Collect
    }
}
