using UnityEngine;

/// <summary>
/// Shows a message box. No scene is loaded, so the box keeps its state in the fields below.
/// </summary>
public class MessageManager : MonoBehaviour
{
    public static MessageManager instance;

    public bool isMessageOpen;
    public string message;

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

    public void ShowMessage(string text)
    {
        isMessageOpen = true;
        message = text;
    }
}
