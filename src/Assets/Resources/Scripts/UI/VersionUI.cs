/*
 * Each time the object is enabled, it builds a label by having helper steps append text into one
 * StringBuilder, then writes the result to the first Text component found among its children.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class VersionUI : MonoBehaviour
{
    public void OnEnable()
    {
        StringBuilder show=new StringBuilder();
        
        GetVersion(show);
        GetState(show);

        this.GetComponentInChildren<Text>().text=show.ToString();
    }

    private void GetVersion(StringBuilder show)
    {
        // Resources.Load returns null when no Version text asset is present, and the label then
        // gets no version part.
        TextAsset asset = Resources.Load<TextAsset>("Version");
        
        if (asset != null)
        {
            show.Append(" v.");
            show.Append(asset.text);
        }
    }

    public void GetState(StringBuilder show)
    {
    }
}
