/*
 * One callback per app view or mode; sharing and swatch take an on/off flag, and discover takes a
 * string.
 */
using UnityEngine;

public interface IAppStateListener
{
    void SetDiscover(string previous);
    void Set3DView();
    void SetFreezeView();
    void SetTutorial();
    void SetScan();
    void SetRealView();
    void SetSharing(bool value);
    void SetSwatchOn(bool value);
    void SetHelp();
}
