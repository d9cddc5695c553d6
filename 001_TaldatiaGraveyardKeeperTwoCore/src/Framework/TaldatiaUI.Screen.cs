using System;
using System.Collections.Generic;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// Kept in TaldatiaUI.Screen.cs: a file named after the class alone would clash with TaldatiaUi.cs on
// a disk that ignores case.
/// <summary>Screen-wide effects: fading through black and the game's toast notifications.</summary>
public static class TaldatiaUI
{
    private const float _fadeSeconds = 0.3f;
    private const int _sortingOrder = 1000;

    private static readonly List<Action> _whileBlack = new();
    private static Image? _veil;
    private static bool _darkening;

    /// <summary>True from the start of a fade until the screen is clear again.</summary>
    internal static bool IsScreenFading => _veil != null;

    /// <summary>
    /// Fades the screen to black, runs whileBlack, then fades back. Fades asked for while one runs
    /// share its black moment.
    /// </summary>
    internal static void FadeThrough(Action whileBlack)
    {
        _whileBlack.Add(whileBlack);
        _darkening = true;
        if (_veil != null) return;
        var canvas = new GameObject("TaldatiaFade", typeof(RectTransform)).AddComponent<Canvas>();
        canvas.sortingOrder = _sortingOrder;
        UnityEngine.Object.DontDestroyOnLoad(canvas.gameObject);
        _veil = new GameObject("Veil", typeof(RectTransform)).AddComponent<Image>();
        _veil.transform.SetParent(canvas.transform, false);
        _veil.color = Color.clear;
    }

    /// <summary>Called once a frame; the fade runs on unscaled time, so a paused game fades too.</summary>
    internal static void Tick()
    {
        if (_veil == null) return;
        float alpha = Mathf.MoveTowards(_veil.color.a, _darkening ? 1f : 0f, Time.unscaledDeltaTime / _fadeSeconds);
        _veil.color = new Color(0f, 0f, 0f, alpha);
        if (_darkening && alpha >= 1f)
        {
            _darkening = false;
            Action[] run = _whileBlack.ToArray();
            _whileBlack.Clear();
            foreach (Action action in run) action();
        }
        else if (!_darkening && alpha <= 0f)
        {
            UnityEngine.Object.Destroy(_veil.canvas.gameObject);
            _veil = null;
        }
    }

    /// <summary>Flashes a text key as the game's own notification.</summary>
    public static void Notify(string key) => LazySingleton<UINotificator>.Instance?.ShowSimpleTextNotification(key);
}
