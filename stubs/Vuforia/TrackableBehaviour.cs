// Stand-in for Vuforia's TrackableBehaviour, ImageTargetBehaviour and ITrackableEventHandler (Vuforia is not available on this machine).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        // Kept outside the component so that an Instantiate copy never shares its original's handlers.
        private static readonly ConditionalWeakTable<TrackableBehaviour, List<ITrackableEventHandler>> sHandlers
            = new ConditionalWeakTable<TrackableBehaviour, List<ITrackableEventHandler>>();

        [SerializeField] protected string mTrackableName = "";
        private Trackable mTrackable;
        private Status mStatus;

        public string TrackableName
        {
            get { return mTrackableName; }
        }

        public Trackable Trackable
        {
            get { return mTrackable; }
        }

        public Status CurrentStatus
        {
            get { return mStatus; }
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            sHandlers.GetOrCreateValue(this).Add(trackableEventHandler);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            return sHandlers.GetOrCreateValue(this).Remove(trackableEventHandler);
        }

        internal void Track(Trackable trackable)
        {
            mTrackable = trackable;
            mTrackableName = trackable.Name;
        }

        internal void SetStatus(Status status)
        {
            Status previous = mStatus;
            if (previous == status)
            {
                return;
            }
            mStatus = status;
            foreach (ITrackableEventHandler handler in sHandlers.GetOrCreateValue(this).ToArray())
            {
                handler.OnTrackableStateChanged(previous, status);
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget
        {
            get { return Trackable as ImageTarget; }
        }

        public Vector2 GetSize()
        {
            if (ImageTarget != null)
            {
                return ImageTarget.Size;
            }
            return new Vector2(transform.localScale.x, transform.localScale.x);
        }
    }
}
