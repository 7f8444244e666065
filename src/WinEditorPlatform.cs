/*
 * Builds a product picker screen: it instantiates a prefab that holds an input field and three
 * view buttons. Each button passes the typed text and its own view to the given callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class WinEditorPlatform
{
    public static void LoadDiscoverSceneWinEditor(GameObject prefab, Action<string, WebViewController.View> action)
    {
        GameObject obj = GameObject.Instantiate(prefab) as GameObject;
        Transform buttonPanel = obj.transform.Find("Panel");
        //set product id
        GameObject idInputField = buttonPanel.Find("InputField").gameObject;
        InputField urlInputField = idInputField.GetComponent<InputField>();
      
        SetButton(buttonPanel, "3DButton", urlInputField, WebViewController.View.ThreeD, action);
        SetButton(buttonPanel, "ARButton", urlInputField, WebViewController.View.AugReal, action);
        SetButton(buttonPanel, "FreezeButton", urlInputField, WebViewController.View.Freeze, action);
    }

    private static void SetButton(Transform panel, String name, InputField inputField, WebViewController.View view, Action<string, WebViewController.View> action)
    {
        GameObject button3DObj = panel.Find(name).gameObject;
        Button viewButton = button3DObj.GetComponent<Button>();
        // The lambda captures the field, not its text, so the value is read at click time. The
        // whole instantiated hierarchy is then destroyed, so only one choice is ever made.
        viewButton.onClick.AddListener(() =>
        {
            action(inputField.text, view);
            GameObject.Destroy(button3DObj.transform.root.gameObject);
        });
    }
}
