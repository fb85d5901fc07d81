// Stand-in for Stan's Assets' native pop-ups (MNPopup, MNP preloader): shown pop-ups are recorded and pressed by code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNPopup
{
    // Every pop-up shown since the last PlayerLoop.Reset, oldest first.
    public static readonly List<MNPopup> Shown = new List<MNPopup>();

    static MNPopup() { PlayerLoop.OnReset += () => Shown.Clear(); }

    public static MNPopup Last { get { return Shown.Count > 0 ? Shown[Shown.Count - 1] : null; } }

    public readonly string Title;
    public readonly string Message;
    public readonly List<KeyValuePair<string, Action>> Actions = new List<KeyValuePair<string, Action>>();
    // True from Show until an action is pressed.
    public bool IsOpen { get; private set; }

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public void AddAction(string title, Action callback)
    {
        Actions.Add(new KeyValuePair<string, Action>(title, callback));
    }

    // Nothing dismisses a pop-up here (there is no back key), so the listener never runs.
    public void AddDismissListener(Action callback)
    {
    }

    public void Show()
    {
        IsOpen = true;
        Shown.Add(this);
    }

    // Presses the button with this title, closing the pop-up; false when it is closed or has no such button.
    public bool Press(string title)
    {
        if (!IsOpen)
        {
            return false;
        }
        foreach (var action in Actions)
        {
            if (action.Key == title)
            {
                IsOpen = false;
                action.Value?.Invoke();
                return true;
            }
        }
        return false;
    }
}

public static class MNP
{
    public static bool PreloaderShown { get; private set; }
    // "title / message" of every preloader shown since the last PlayerLoop.Reset.
    public static readonly List<string> Preloaders = new List<string>();

    static MNP() { PlayerLoop.OnReset += () => { PreloaderShown = false; Preloaders.Clear(); }; }

    public static void ShowPreloader(string title, string message)
    {
        PreloaderShown = true;
        Preloaders.Add(title + " / " + message);
    }

    public static void HidePreloader()
    {
        PreloaderShown = false;
    }
}
