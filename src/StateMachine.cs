using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Enum-keyed states with allowed transitions. On a change the derived class's
/// "Exit" + old state (next state) and then "Enter" + new state (old state) methods are called when present,
/// and "Update" + current state () every frame.
/// </summary>
public class StateMachine : MonoBehaviour
{
    private Dictionary<Enum, Enum[]> states = new Dictionary<Enum, Enum[]>();
    private Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
    private bool debug;
    private bool replaceArguments;

    public Enum CurrentState { get; private set; }
    public Enum PreviousState { get; private set; }

    protected void InitializeStateMachineWithTransitions(bool debug, bool setReplaceArguments)
    {
        this.debug = debug;
        replaceArguments = setReplaceArguments;
        states.Clear();
        CurrentState = null;
        PreviousState = null;
    }

    protected void CreateNewStateWithTransitions(Enum state, Enum[] transitions)
    {
        states[state] = transitions;
        if (CurrentState == null)
        {
            // the machine starts in the enum's 0 value
            CurrentState = (Enum)Enum.ToObject(state.GetType(), 0);
            PreviousState = CurrentState;
        }
    }

    protected void ChangeCurrentState(Enum state, bool force = false)
    {
        if (!states.ContainsKey(state) && replaceArguments && PreviousState != null && states.ContainsKey(PreviousState))
        {
            // a state that is not defined is replaced by the one the machine came from
            Log(state + " is not a state, going back to " + PreviousState);
            state = PreviousState;
        }

        bool allowed = states.ContainsKey(state) && (CurrentState == null || !states.ContainsKey(CurrentState) || Array.IndexOf(states[CurrentState], state) >= 0);
        if (!allowed && !force)
        {
            Log("transition " + CurrentState + " -> " + state + " refused");
            return;
        }

        Log(CurrentState + " -> " + state);
        Enum oldState = CurrentState;
        PreviousState = oldState;
        Call("Exit" + oldState, state);
        CurrentState = state;
        Call("Enter" + state, oldState);
    }

    protected virtual void Update()
    {
        MethodInfo method = CurrentState != null ? Find("Update" + CurrentState, Type.EmptyTypes) : null;
        if (method != null)
        {
            ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
        }
    }

    private void Call(string name, Enum argument)
    {
        MethodInfo method = Find(name, new Type[] { typeof(Enum) });
        if (method != null)
        {
            // a delegate lets the method's own exceptions through unwrapped
            ((Action<Enum>)Delegate.CreateDelegate(typeof(Action<Enum>), this, method))(argument);
        }
    }

    private MethodInfo Find(string name, Type[] parameters)
    {
        MethodInfo method;
        if (!methods.TryGetValue(name, out method))
        {
            for (Type type = GetType(); method == null && type != typeof(StateMachine); type = type.BaseType)
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            }
            methods[name] = method;
        }
        return method;
    }

    private void Log(string message)
    {
        if (debug)
        {
            Debug.Log("StateMachine " + name + ": " + message);
        }
    }
}
