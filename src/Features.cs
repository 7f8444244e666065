/*
 * Plain serializable flags; JSONSerialize sets them by exact, case-sensitive field name.
 */
using System;

[Serializable]
public class Features
{
    public bool useCloudReco;
    public bool useDynamicMarker;
    public bool useForcedTutorial;
    public bool use3D;
    public bool freezemode;
}
