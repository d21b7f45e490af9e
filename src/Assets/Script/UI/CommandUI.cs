/*
 * Lays out the currently enabled scene commands as buttons in two panels and rebuilds them only
 * when marked dirty. A rebuild asks IStateSceneManager for the enabled commands and sorts them
 * into left and right slot arrays by Position. Each slot then drives one child button under its
 * panel. Clicking a button fires its event by tid and marks the panel dirty. SetDirty, OnDisplay
 * and changes in game time also mark it dirty.
 */
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

public class CommandUI : UIBase
{
    /// <summary>
    /// Positions at or above this value go to the left panel, offset by it. Position 22 becomes
    /// left slot 2. Lower positions map directly to right slots.
    /// </summary>
    public const int SplitCount = 20;
    public int leftCount = 4;
    public int rightCount = 12;

    [ChildComponentBind("ButtonParent")]
    private Transform _buttonParent;
    [ChildComponentBind("ButtonParent2")]
    private Transform _buttonParent2;

    //StateScene
    private List<CommandButtonInfo> _enableCommands = new List<CommandButtonInfo>();
    private CommandButtonInfo[] _leftCommands;
    private CommandButtonInfo[] _rightCommands;

    private bool _dirty = true;

    /// <summary>
    /// Counts frames, from 0 to 4, in which the game time differed from _lastTime. This means not
    /// every time change triggers a rebuild at once.
    /// </summary>
    private int _checkCount = 0;
    private GameDateTime _lastTime;
    
    public static void SetDirty()
    {
        // This flags the first CommandUI found in the scene. If none exists, the call does
        // nothing.
        CommandUI ui = FindObjectOfType<CommandUI>();
        if (ui != null)
        {
            ui._dirty = true;
        }
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        _dirty = true;
        _lastTime = GameMgr.Get<IGameTimer>().GetNow();
        // The slot arrays are sized from leftCount and rightCount when the panel is shown.
        // Changing those fields takes effect on the next display.
        _leftCommands = new CommandButtonInfo[leftCount];
        _rightCommands = new CommandButtonInfo[rightCount];
    }
    void Update()
    {
        var now = GameMgr.Get<IGameTimer>().GetNow();
        if (now != _lastTime)
        {
            // A rebuild happens only when the counter is at 0. _lastTime is not updated otherwise,
            // so after a later time change the counter keeps rising on each frame until it wraps
            // to 0, and only then is the panel rebuilt.
            if (_checkCount == 0)
            {
                _dirty = true;
                _lastTime = now;
            }
            _checkCount = (_checkCount + 1) % 5;
        }
        UpdateCommandButton();
    }
    void OnClickButton(int tid)
    {
        GameMgr.Get<IEventManager>().TryEvent(tid);
        _dirty = true;
    }

    public void UpdateCommandButton()
    {
        if (!_dirty) return;
        _dirty = false;
        // The shared list is cleared first because GetEnableCommand receives it to fill.
        _enableCommands.Clear();
        GameMgr.Get<IStateSceneManager>().GetEnableCommand(_enableCommands);
        // Both slot arrays are emptied so that commands that are no longer enabled leave empty
        // slots, which hide their buttons.
        for (int i = 0; i < _leftCommands.Length; ++i)
        {
            _leftCommands[i] = null;
        }
        for (int i = 0; i < _rightCommands.Length; ++i)
        {
            _rightCommands[i] = null;
        }
        for (int i = 0; i < _enableCommands.Count; ++i)
        {
            if (_enableCommands[i].Position >= SplitCount)
            {
                int p = _enableCommands[i].Position - SplitCount;
                if (p >= _leftCommands.Length)
                {
                    Debug.LogError($"左侧事件位置超过了{_leftCommands.Length}，怎么回事？");
                    continue;
                }
                // When two commands share a slot, the first one listed keeps it. The later one is
                // logged and dropped.
                if (_leftCommands[p] != null)
                {
                    Debug.LogError($"左侧事件位置{p}出现重复（{_leftCommands[p].Name}->{_enableCommands[i].Name}），怎么回事？");
                    continue;
                }
                _leftCommands[p] = _enableCommands[i];
            }
            else
            {
                int p = _enableCommands[i].Position;
                if (p >= _rightCommands.Length)
                {
                    Debug.LogError($"右侧事件位置超过了{_rightCommands.Length}，怎么回事？");
                    continue;
                }
                if (_rightCommands[p] != null)
                {
                    Debug.LogError($"右侧事件位置{p}出现重复（{_rightCommands[p].Name}->{_enableCommands[i].Name}），怎么回事？");
                    continue;
                }
                _rightCommands[p] = _enableCommands[i];
            }
        }
        // Right-side commands go under ButtonParent and left-side commands under ButtonParent2.
        IteratorChild(_buttonParent, _rightCommands);
        IteratorChild(_buttonParent2, _leftCommands);
    }

    private void IteratorChild(Transform _buttonParent, CommandButtonInfo[] _enableCommands)
    {
        Utils.IteratorChild(_buttonParent, _enableCommands.Length, (index, child) =>
        {
            var info = _enableCommands[index];
            if (info != null)
            {
                child.Find("FuncButton").gameObject.SetActive(true);
                child.Find("FuncButton/Scroll/Text").GetComponent<Text>().text = info.Name;
                // The tid is copied into a local variable so the click handler keeps this slot's
                // id.
                int tid = info.Tid;
                Utils.SetListener(child.Find("FuncButton").GetComponent<Button>().onClick, () => OnClickButton(tid));
            }
            else
            {
                // An empty slot hides its button instead of leaving the old label and listener
                // visible.
                child.Find("FuncButton").gameObject.SetActive(false);
            }
        });
    }
}
