/*
 * The web player's frames over the game: payments and tritium withdrawal pages are opened in a
 * frame of the hosting page (through the page's script), and closed again from the game.
 */
using UnityEngine;

public class FrameController
{
    private static FrameController _instance;

    public static FrameController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FrameController();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The address of the frame now open; null when none is.
    /// </summary>
    public string OpenFrameUrl { get; private set; }

    public void OpenPaymentsFrame()
    {
        OpenFrame(ConfigMaster.PaymentURL);
    }

    public static void OpenWithdrawTritiumFrame()
    {
        Instance.OpenFrame(ConfigMaster.WithdrawTritiumURL);
    }

    public void CloseFrame()
    {
        if (OpenFrameUrl == null)
        {
            return;
        }
        OpenFrameUrl = null;
        Application.ExternalCall("closeFrame");
    }

    private void OpenFrame(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogWarning("FrameController: no address for the frame");
            return;
        }
        OpenFrameUrl = url;
        Application.ExternalCall("openFrame", url);
    }
}
