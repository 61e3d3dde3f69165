using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one message at a time on MessageText, fading it out over the last FadeTime seconds of its
/// Duration, then hiding it.
/// </summary>
public class IngameMessageManager : MonoBehaviour
{
    public static IngameMessageManager Instance;
    public Text MessageText;

    private float TimeLeft = 0.0f;
    private float ActiveFadeTime = 0.0f;

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
        MessageText.gameObject.SetActive(false);
    }

    public void ShowMessage(string Message, float Duration, float FadeTime, bool ReplaceShowing)
    {
        if (TimeLeft > 0 && !ReplaceShowing)
            return;

        TimeLeft = Duration;
        ActiveFadeTime = FadeTime;
        MessageText.text = Message;
        SetAlpha(1.0f);
        MessageText.gameObject.SetActive(true);
    }

    void Update()
    {
        if (TimeLeft <= 0)
            return;

        TimeLeft -= Time.deltaTime;
        SetAlpha(TimeLeft / ActiveFadeTime);

        if (TimeLeft <= 0)
            MessageText.gameObject.SetActive(false);
    }

    private void SetAlpha(float Alpha)
    {
        Color Faded = MessageText.color;
        Faded.a = Mathf.Clamp(Alpha, 0, 1);
        MessageText.color = Faded;
    }
}
