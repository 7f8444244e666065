// Stand-in for Vuforia's UserDefinedTargetBuildingBehaviour, IUserDefinedTargetEventHandler and ImageTargetBuilder.FrameQuality (Vuforia is not available on this machine).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface IUserDefinedTargetEventHandler
    {
        void OnInitialized();
        void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality);
        void OnNewTrackableSource(TrackableSource trackableSource);
    }

    public abstract class ImageTargetBuilder
    {
        public enum FrameQuality { FRAME_QUALITY_NONE = -1, FRAME_QUALITY_LOW, FRAME_QUALITY_MEDIUM, FRAME_QUALITY_HIGH }
    }

    public class UserDefinedTargetBuildingBehaviour : MonoBehaviour
    {
        private readonly List<IUserDefinedTargetEventHandler> mHandlers = new List<IUserDefinedTargetEventHandler>();
        private TrackableSource mBuiltSource;

        public void RegisterEventHandler(IUserDefinedTargetEventHandler eventHandler)
        {
            mHandlers.Add(eventHandler);
        }

        /// <summary> Builds a target from the current camera frame; the handlers get it on the next frame. </summary>
        public void BuildNewTarget(string targetName, float sceneSizeWidth)
        {
            mBuiltSource = new TrackableSource(targetName, sceneSizeWidth);
        }

        internal void SendFrameQuality(ImageTargetBuilder.FrameQuality frameQuality)
        {
            foreach (IUserDefinedTargetEventHandler handler in mHandlers.ToArray())
            {
                handler.OnFrameQualityChanged(frameQuality);
            }
        }

        void Start()
        {
            foreach (IUserDefinedTargetEventHandler handler in mHandlers.ToArray())
            {
                handler.OnInitialized();
            }
        }

        void Update()
        {
            TrackableSource source = mBuiltSource;
            mBuiltSource = null;
            if (source == null)
            {
                return;
            }
            foreach (IUserDefinedTargetEventHandler handler in mHandlers.ToArray())
            {
                handler.OnNewTrackableSource(source);
            }
            // the camera is pointing at what the target was built from: it is tracked at once
            if (source.Behaviour != null)
            {
                source.Behaviour.SetStatus(TrackableBehaviour.Status.TRACKED);
            }
        }
    }
}
