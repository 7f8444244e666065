/*
 * Button type that adds no behaviour to AbstractButton.
 */
using UnityEngine;

public class HelpButton : AbstractButton
{
}
