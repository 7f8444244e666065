// Stand-in for Vuforia's CloudRecoBehaviour, ICloudRecoEventHandler and TargetFinder (Vuforia is not available on this machine).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Handlers registered on a CloudRecoBehaviour get OnInitialized from its Start, which then
    /// sets the shared TargetFinder to recognizing. Update reports each change of that flag through
    /// OnStateChanged, and OnDestroy stops recognition. Results reach handlers only through
    /// SendSearchResult. EnableTracking copies a template GameObject and marks the copy TRACKED at
    /// once.
    /// </summary>
    public interface ICloudRecoEventHandler
    {
        void OnInitialized();
        void OnStateChanged(bool scanning);
        void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
    }

    public class CloudRecoBehaviour : MonoBehaviour
    {
        // Kept outside the component so that an Instantiate copy never shares its original's handlers.
        private static readonly ConditionalWeakTable<CloudRecoBehaviour, List<ICloudRecoEventHandler>> sHandlers
            = new ConditionalWeakTable<CloudRecoBehaviour, List<ICloudRecoEventHandler>>();
        private bool mScanning;

        public void RegisterEventHandler(ICloudRecoEventHandler eventHandler)
        {
            sHandlers.GetOrCreateValue(this).Add(eventHandler);
        }

        internal void SendSearchResult(TargetFinder.TargetSearchResult result)
        {
            foreach (ICloudRecoEventHandler handler in sHandlers.GetOrCreateValue(this).ToArray())
            {
                handler.OnNewSearchResult(result);
            }
        }

        void Start()
        {
            foreach (ICloudRecoEventHandler handler in sHandlers.GetOrCreateValue(this).ToArray())
            {
                handler.OnInitialized();
            }
            TargetFinder.Instance.StartRecognition();
        }

        void Update()
        {
            if (mScanning == TargetFinder.Instance.Recognizing)
            {
                return;
            }
            mScanning = !mScanning;
            foreach (ICloudRecoEventHandler handler in sHandlers.GetOrCreateValue(this).ToArray())
            {
                handler.OnStateChanged(mScanning);
            }
        }

        void OnDestroy()
        {
            TargetFinder.Instance.Stop();
        }
    }

    public class TargetFinder
    {
        public struct TargetSearchResult
        {
            public string TargetName;
            public string UniqueTargetId;
            public string MetaData;
        }

        private readonly List<Trackable> mTracked = new List<Trackable>();

        internal bool Recognizing { get; private set; }

        internal static TargetFinder Instance
        {
            get { return TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder; }
        }

        public bool StartRecognition()
        {
            Recognizing = true;
            return true;
        }

        public bool Stop()
        {
            Recognizing = false;
            return true;
        }

        /// <summary> Makes a copy of the template that tracks the found target. </summary>
        public ImageTargetBehaviour EnableTracking(TargetSearchResult result, GameObject gameObject)
        {
            GameObject copy = (GameObject)Object.Instantiate(gameObject);
            ImageTarget target = new ImageTarget(result.TargetName, new Vector2(1f, 1f));
            mTracked.Add(target);
            ImageTargetBehaviour behaviour = TrackerManager.Instance.GetStateManager().Associate(target, copy);
            // the camera is pointing at the match: it is tracked at once
            behaviour.SetStatus(TrackableBehaviour.Status.TRACKED);
            return behaviour;
        }

        public void ClearTrackables(bool destroyGameObjects)
        {
            foreach (Trackable trackable in mTracked)
            {
                TrackerManager.Instance.GetStateManager().Remove(trackable, destroyGameObjects);
            }
            mTracked.Clear();
        }
    }
}
