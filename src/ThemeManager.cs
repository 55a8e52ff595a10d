/*
 * ThemeManager holds one theme and hands it to each observer as soon as it registers. Registered
 * observers are kept in a list. Registering the same observer twice stores it twice, and each
 * Unregister call removes one entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IThemeObserver
{
    void OnThemeChanged(Theme theme);
}

[Serializable]
public class ColorPalette
{
    public Color SurfaceColor;
    public Color HighlightColor;
}

[Serializable]
public class Theme
{
    public ColorPalette colorPalette;
}

public class ThemeManager : Singleton<ThemeManager>
{
    [SerializeField] private Theme _theme;
    private readonly List<IThemeObserver> _observers = new List<IThemeObserver>();

    public void Register(IThemeObserver observer)
    {
        _observers.Add(observer);
        observer.OnThemeChanged(_theme);
    }

    public void Unregister(IThemeObserver observer)
    {
        _observers.Remove(observer);
    }
}
