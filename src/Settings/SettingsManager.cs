using Levels;
using UnityEngine;

/// <summary> This Singleton class keeps the settings chosen in the menus across scene loads. </summary>
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance;

    /// <summary> The level to play. </summary>
    public int levelIndex;

    /// <summary> The control scheme: "wasd_mouse", "wasd_arrows" or "gamepad". </summary>
    public string bindingGroup = "wasd_mouse";

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void SetBindingGroup(string group)
    {
        bindingGroup = group;
    }

    public void SetDifficulty(int difficulty)
    {
        LevelManager.SetDifficulty(difficulty);
    }
}
