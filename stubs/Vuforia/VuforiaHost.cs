// Host side of the Vuforia stand-in: the device's camera frame quality, markers found or lost and cloud matches (example and tests only).
using System.Linq;
using System.Text;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaHost
    {
        /// <summary> -1..2 to every UserDefinedTargetBuildingBehaviour's handlers; false while the AR camera is off. </summary>
        public static bool FrameQuality(int quality)
        {
            if (!CameraOn)
            {
                return false;
            }
            foreach (UserDefinedTargetBuildingBehaviour builder in Object.FindObjectsOfType<UserDefinedTargetBuildingBehaviour>())
            {
                builder.SendFrameQuality((ImageTargetBuilder.FrameQuality)quality);
            }
            return true;
        }

        /// <summary> The newest live trackable of that trackable name (null: the newest of all) is tracked. </summary>
        public static bool Found(string name)
        {
            return SetStatus(name, TrackableBehaviour.Status.TRACKED);
        }

        public static bool Lost(string name)
        {
            return SetStatus(name, TrackableBehaviour.Status.NOT_FOUND);
        }

        /// <summary> A cloud target was recognised: false when no recognition runs. </summary>
        public static bool CloudMatch(string uniqueTargetId, string targetName, string metaData)
        {
            if (!CameraOn || !TargetFinder.Instance.Recognizing)
            {
                return false;
            }
            TargetFinder.TargetSearchResult result = new TargetFinder.TargetSearchResult();
            result.UniqueTargetId = uniqueTargetId;
            result.TargetName = targetName;
            result.MetaData = metaData;
            foreach (CloudRecoBehaviour cloudReco in Object.FindObjectsOfType<CloudRecoBehaviour>())
            {
                cloudReco.SendSearchResult(result);
            }
            return true;
        }

        public static string Describe()
        {
            StringBuilder text = new StringBuilder("AR camera " + (CameraOn ? "on" : "off"));
            text.Append(", cloud recognition " + (TargetFinder.Instance.Recognizing ? "on" : "off"));
            foreach (TrackableBehaviour behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
            {
                ImageTarget target = behaviour.Trackable as ImageTarget;
                text.Append("\ntrackable " + behaviour.TrackableName + " (" + behaviour.name + "): " + behaviour.CurrentStatus);
                text.Append(target != null && target.ExtendedTracking ? ", extended tracking" : "");
            }
            return text.ToString();
        }

        private static bool CameraOn
        {
            get { return Object.FindObjectsOfType<QCARBehaviour>().Any(q => q.enabled); }
        }

        private static bool SetStatus(string name, TrackableBehaviour.Status status)
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            TrackableBehaviour behaviour = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours()
                .LastOrDefault(b => (name == null || b.TrackableName == name) && tracker.IsActive(b.Trackable.DataSet));
            if (!CameraOn || behaviour == null)
            {
                return false;
            }
            behaviour.SetStatus(status);
            return true;
        }
    }
}
