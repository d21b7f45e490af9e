/*
 * Holds the map's measuring and questioning mode flags and sets the mouse cursor to the system
 * default or one of two thumbtack textures loaded in Start. StartMeasure and StartQuestion set
 * their flag and show the raised thumbtack. ExitMeasure and ExitQuestion clear it and restore the
 * default cursor. MapUI polls the Get methods every frame to decide how clicks are handled.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class MapTool : MonoSingleton<MapTool>
{
    
    private Texture2D UPTexture;
    private Texture2D DownTexture;
    private CursorMode cm;
    private bool ismeasuring;
    private bool isquestioning;

    // Start is called before the first frame update
    void Start()
    {
        UPTexture = Resources.Load<Texture2D>("Pic/Map/ThumbtackUP");
        DownTexture = Resources.Load<Texture2D>("Pic/Map/ThumbtackDown");
        cm = CursorMode.Auto;
        ismeasuring = false;
        isquestioning = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            MonoSingleton<UIManager>.Instance.Open("MissionListUI", 0, "MissionListUI");
        }
        
    }

    public bool GetIsMeasuring()
    {
        return ismeasuring;
    }

    public bool GetIsQuestioning()
    {
        return isquestioning;
    }

    /// <summary>
    /// Type 0 restores the default cursor and 1 shows the pressed thumbtack. Any other value,
    /// including negatives, shows the raised one. The hotspot is always Vector2.zero.
    /// </summary>
    public void ChangeCursor(int type)
    {
        if (type == 0)
        {
            Cursor.SetCursor(null, Vector2.zero, cm);
        }
        else if (type == 1)
        {
            Cursor.SetCursor(DownTexture, Vector2.zero, cm);
        }
        else
        {
            Cursor.SetCursor(UPTexture, Vector2.zero, cm);
        }
    }

    public void ExitMeasure()
    {
        ismeasuring = false;
        Cursor.SetCursor(null, Vector2.zero, cm);
    }

    public void StartMeasure()
    {
        ismeasuring = true;
        ChangeCursor(2);
    }

    public void StartQuestion()
    {
        isquestioning = true;
        ChangeCursor(2);
    }

    public void ExitQuestion()
    {
        isquestioning = false;
        ChangeCursor(0);
    }
}
