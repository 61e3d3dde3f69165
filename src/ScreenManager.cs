using UnityEngine;

/// <summary>
/// Knows which screen is showing; its caller sets ActiveScreen.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public static ScreenManager Instance;

    public enum Screen
    {
        Menu,
        Ingame
    }

    public Screen ActiveScreen = Screen.Menu;

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public bool IsIngame()
    {
        return ActiveScreen == Screen.Ingame;
    }
}
