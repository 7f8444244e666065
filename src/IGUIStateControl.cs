using UnityEngine;

/// <summary>
///  Provide an interface for GUIStateController to invoke other components
/// </summary>
public interface IGUIStateControl  {
    void SetDiscoverScene();
    void SetEntryScene();
    void Set3DScene();
    void SetScan();
    void SetARScene();
    void SetTutorial();
    void SetSharing(bool enterSharing);
    void SetSwatchOn();
    void SetLight();
}
