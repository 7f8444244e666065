using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Provide an interface for swatch control
/// </summary>
public interface ISwatch  {

    event EventHandler<PredicateEventArg> OnUISwitch;
    /// <summary>
    /// Change the swatch slider value 
    /// </summary>
    void ResetSwatch(object o);
}
