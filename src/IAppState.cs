/*
 * Lets callers switch app state, optionally forcing the transition, and read the current and entry
 * states.
 */
using UnityEngine;

public interface IAppState{

    void SetState (AppStateMachine.AppState state, bool forceTransition = false);
    AppStateMachine.AppState CurrentAppState { get; }
    AppStateMachine.AppState SetEntryView { get; set; }
}
