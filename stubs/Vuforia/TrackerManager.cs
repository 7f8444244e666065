// Stand-in for Vuforia's TrackerManager, ObjectTracker and StateManager (Vuforia is not available on this machine).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// One static TrackerManager holds a single ObjectTracker and a single StateManager. GetTracker
    /// returns that tracker for any T it can be cast to, and null otherwise. The StateManager lists
    /// the behaviours bound to trackables and drops destroyed ones when they are read.
    /// </summary>
    public class TrackerManager
    {
        public static readonly TrackerManager Instance = new TrackerManager();

        private readonly ObjectTracker mObjectTracker = new ObjectTracker();
        private readonly StateManager mStateManager = new StateManager();

        public T GetTracker<T>() where T : class
        {
            return mObjectTracker as T;
        }

        public StateManager GetStateManager()
        {
            return mStateManager;
        }
    }

    public class ObjectTracker
    {
        private readonly List<DataSet> mActiveDataSets = new List<DataSet>();
        private readonly TargetFinder mTargetFinder = new TargetFinder();

        public TargetFinder TargetFinder
        {
            get { return mTargetFinder; }
        }

        public bool Start()
        {
            return true;
        }

        public DataSet CreateDataSet()
        {
            return new DataSet();
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || mActiveDataSets.Contains(dataSet))
            {
                return false;
            }
            mActiveDataSets.Add(dataSet);
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            return mActiveDataSets.Remove(dataSet);
        }

        internal bool IsActive(DataSet dataSet)
        {
            return dataSet == null || mActiveDataSets.Contains(dataSet);
        }
    }

    public class StateManager
    {
        private readonly List<TrackableBehaviour> mBehaviours = new List<TrackableBehaviour>();

        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            mBehaviours.RemoveAll(b => b == null);
            return mBehaviours.ToArray();
        }

        internal ImageTargetBehaviour Associate(ImageTarget target, GameObject gameObject)
        {
            ImageTargetBehaviour behaviour = gameObject.GetComponent<ImageTargetBehaviour>();
            if (behaviour == null)
            {
                behaviour = gameObject.AddComponent<ImageTargetBehaviour>();
            }
            behaviour.Track(target);
            mBehaviours.Add(behaviour);
            return behaviour;
        }

        internal void Remove(Trackable trackable, bool destroyGameObject)
        {
            TrackableBehaviour behaviour = mBehaviours.Find(b => b.Trackable == trackable);
            mBehaviours.Remove(behaviour);
            if (behaviour != null)
            {
                Object.Destroy(destroyGameObject ? (Object)behaviour.gameObject : behaviour);
            }
        }
    }
}
