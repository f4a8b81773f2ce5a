// Stand-in for the UniWebView plugin's web view component; a plain replacement that prints the page it would load
// and keeps it in Url so the host program can show it.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void KeyCodeReceivedDelegate(UniWebView webView, int keyCode);

    public event KeyCodeReceivedDelegate OnKeyCodeReceived;

    public Rect Frame { get; set; }

    public string Url { get; private set; }

    public bool IsShown { get; private set; }

    public void Load(string url)
    {
        Url = url;
        Debug.Log("UniWebView loads " + url);
    }

    public void Show()
    {
        IsShown = true;
        Debug.Log("UniWebView shows " + Url + " in (" + Frame.x + ", " + Frame.y + ", " + Frame.width + ", " + Frame.height + ")");
    }
}
