/*
 * Bridges Vuforia trackable status to the app's tracking events. Awake registers with the
 * TrackableBehaviour on the same object and scans every GameObject for ITrackingEventListener
 * components. Each listener then subscribes itself through RegisterTrackingEvent; OnDestroy undoes
 * both. Status changes collapse to a found or lost flag, and events fire only when that flag
 * flips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

/// <summary>
/// On a trackable: passes its found / lost state to every ITrackingEventListener of the scene
/// </summary>
public class LocalTrackTarget : MonoBehaviour, ITrackableEventHandler, ITrackingEvent
{
    /// <summary>
    /// Empty starting handlers let the events be invoked without a null check.
    /// </summary>
    public event Action OnTrackingFound = () => { };
    public event Action OnTrackingLost = () => { };

    public bool IsTracking { get; private set; }

    private TrackableBehaviour trackableBehaviour;
    private List<ITrackingEventListener> listeners;

    void Awake()
    {
        trackableBehaviour = GetComponent<TrackableBehaviour>();
        if (trackableBehaviour != null)
        {
            trackableBehaviour.RegisterTrackableEventHandler(this);
        }

        // This finds active objects only, so listeners on inactive objects, or on objects created
        // later, are not registered.
        var objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        listeners = new List<ITrackingEventListener>();
        foreach (var go in objects)
        {
            listeners.AddRange(Helper.ConvertToArray<ITrackingEventListener>(go.GetComponents(typeof(ITrackingEventListener))));
        }

        foreach (var listener in listeners)
        {
            listener.RegisterTrackingEvent(this);
        }
    }

    void OnDestroy()
    {
        if (trackableBehaviour != null)
        {
            trackableBehaviour.UnregisterTrackableEventHandler(this);
            trackableBehaviour = null;
        }

        foreach (var listener in listeners)
        {
            // a listener destroyed before us has dropped its handlers already
            if ((listener as UnityEngine.Object) != null)
            {
                listener.UnregisterTrackingEvent(this);
            }
        }
        listeners.Clear();
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        // Every other status counts as lost.
        bool found = newStatus == TrackableBehaviour.Status.DETECTED ||
                     newStatus == TrackableBehaviour.Status.TRACKED ||
                     newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;
        // DETECTED followed by TRACKED therefore raises OnTrackingFound once, not twice.
        if (found == IsTracking)
        {
            return;
        }

        IsTracking = found;
        if (found)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }
}
