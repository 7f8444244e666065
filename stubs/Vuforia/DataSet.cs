// Stand-in for Vuforia's DataSet, Trackable, ImageTarget, TrackableSource and QCARUnity (Vuforia is not available on this machine).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// DataSet builds ImageTargets from a marker XML or a TrackableSource and binds each one to a
    /// GameObject through the shared StateManager. Each target takes its ID from a static counter.
    /// Destroy undoes that binding.
    /// </summary>
    public static class QCARUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public class DataSet
    {
        private readonly List<Trackable> mTrackables = new List<Trackable>();

        public static bool Exists(string path, QCARUnity.StorageType storageType)
        {
            // In this stub storageType is ignored and path is checked as a plain file path, unlike
            // Vuforia, which resolves the path by storage type.
            return File.Exists(path);
        }

        /// <summary> Reads a marker XML (QCARConfig/Tracking/ImageTarget name= size=) and makes one GameObject per target. </summary>
        public bool Load(string path, QCARUnity.StorageType storageType)
        {
            List<ImageTarget> targets = new List<ImageTarget>();
            try
            {
                XElement root = XDocument.Load(path).Root;
                if (root.Name != "QCARConfig")
                {
                    return false;
                }
                foreach (XElement e in root.Elements("Tracking").Elements("ImageTarget"))
                {
                    string[] size = ((string)e.Attribute("size") ?? "1 1").Split(' ');
                    targets.Add(new ImageTarget((string)e.Attribute("name") ?? "",
                        new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture))));
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            foreach (ImageTarget target in targets)
            {
                Add(target, new GameObject(target.Name));
            }
            return true;
        }

        public bool Contains(Trackable trackable)
        {
            return mTrackables.Contains(trackable);
        }

        public IEnumerable<Trackable> GetTrackables()
        {
            return mTrackables.ToArray();
        }

        public bool HasReachedTrackableLimit()
        {
            return false;
        }

        public TrackableBehaviour CreateTrackable(TrackableSource trackableSource, GameObject gameObject)
        {
            trackableSource.Behaviour = Add(new ImageTarget(trackableSource.Name, new Vector2(trackableSource.Width, trackableSource.Width)), gameObject);
            return trackableSource.Behaviour;
        }

        public bool Destroy(Trackable trackable, bool destroyGameObject)
        {
            if (!mTrackables.Remove(trackable))
            {
                return false;
            }
            TrackerManager.Instance.GetStateManager().Remove(trackable, destroyGameObject);
            return true;
        }

        private ImageTargetBehaviour Add(ImageTarget target, GameObject gameObject)
        {
            target.DataSet = this;
            mTrackables.Add(target);
            return TrackerManager.Instance.GetStateManager().Associate(target, gameObject);
        }
    }

    public class Trackable
    {
        private static int sLastID;

        internal DataSet DataSet;

        internal Trackable(string name)
        {
            Name = name;
            ID = ++sLastID;
        }

        public string Name { get; private set; }

        public int ID { get; private set; }
    }

    public class ImageTarget : Trackable
    {
        internal readonly Vector2 Size;
        internal bool ExtendedTracking;

        internal ImageTarget(string name, Vector2 size) : base(name)
        {
            Size = size;
        }

        public bool StartExtendedTracking()
        {
            ExtendedTracking = true;
            return true;
        }

        public bool StopExtendedTracking()
        {
            ExtendedTracking = false;
            return true;
        }
    }

    /// <summary> What the target builder made of a camera frame: a name and a width. </summary>
    public class TrackableSource
    {
        internal readonly string Name;
        internal readonly float Width;
        internal TrackableBehaviour Behaviour;

        internal TrackableSource(string name, float width)
        {
            Name = name;
            Width = width;
        }
    }
}
