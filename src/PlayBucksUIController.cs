/*
 * Holds the PlayBucks panels' state as plain fields on one instance kept across scene loads. Each
 * Open or Toggle method sets its panel's flag to true and records the text or amount it shows. No
 * method here sets a flag back to false.
 */
using UnityEngine;

/// <summary>
/// The PlayBucks panels. No scene is loaded, so each panel keeps its state (open or not, and what it
/// shows) in the fields below.
/// </summary>
public class PlayBucksUIController : MonoBehaviour
{
    #region OBJECTS

    public static PlayBucksUIController instance;

    public bool isVersionCanvasOpen;
    public string versionText;

    public bool isConnectivityBoxOpen;
    public string connectivityText;

    public bool isWelcomeOpen;

    public bool isObjectiveCompleteOpen;
    public string objectiveCompleteText;
    public int objectiveCompleteAmount;

    public bool isRewardPanelOpen;
    public int rewardAmount;

    #endregion

    #region MONOBEHAVIORS

    /// <summary>
    /// The first instance to wake becomes instance and survives scene loads; any later copy
    /// destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    #endregion

    #region PANELS

    public void OpenVersionCanvas(string text)
    {
        isVersionCanvasOpen = true;
        versionText = text;
    }

    /// <summary>
    /// Every call leaves the box open and replaces its text, so calling it twice does not close it.
    /// </summary>
    public void ToggleConnectivityBox(string text)
    {
        isConnectivityBoxOpen = true;
        connectivityText = text;
    }

    public void ToggleWelcome()
    {
        isWelcomeOpen = true;
    }

    /// <summary>
    /// The text and amount are stored side by side, so the last call's pair is the one shown.
    /// </summary>
    public void ToggleObjectiveComplete(string text, int amount)
    {
        isObjectiveCompleteOpen = true;
        objectiveCompleteText = text;
        objectiveCompleteAmount = amount;
    }

    public void OpenRewardPanel(int amount)
    {
        isRewardPanelOpen = true;
        rewardAmount = amount;
    }

    #endregion
}
