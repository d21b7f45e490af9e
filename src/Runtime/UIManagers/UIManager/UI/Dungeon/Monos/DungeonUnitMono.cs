/*
 * Shows a player team on the dungeon map. InitUnit names the view after the team id, shows the
 * first listed member as captain and parents the view to a given transform; ButtonInit replaces
 * any click action with a single new one. Move builds a DOTween sequence that walks a route,
 * framed by AnimateOn and AnimateOff messages. StartBlink flashes a white mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using IxraTor.Utilities;
using IxraTor.Core;
using UnityEngine.Rendering;

public class DungeonUnitMono : MonoBehaviour
{
    public string teamId;
    public void InitUnit(Transform _unitParent, string _teamId)
    {
        this.gameObject.name = _teamId;
        // The first id in MembersIdList is treated as the captain, whose hero picture is shown.
        Personal teamMember = GameMgr.Get<IPeopleManager>().GetPeopleByID(GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allTeams[_teamId].MembersIdList[0]);
        transform.Find("CaptainImg").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + teamMember.ImageId);
        SetParent(_unitParent);
        teamId = _teamId;
    }
    public void SetParent(Transform parentTrans)
    {
        this.transform.SetParent(parentTrans);
        InitPosition();
    }

    public  void  ButtonInit(UnityAction action)
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(action);
    }
    public void InitPosition()
    {
        GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
    }

    public Sequence Move(List<Vector3> route) 
    {
        var sequence = DOTween.Sequence();
        sequence.InsertCallback(0f, () => { Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.AnimateOn, this, null); });
        for(int i = 0; i < route.Count; i++)
        {
            // Each target is the position read while the sequence is built plus route[i], so
            // entries are offsets from the start, not step deltas. From (0,0), a route of (100,0)
            // then (200,0) moves to (100,0) and then to (200,0), taking 0.4 seconds per step.
            sequence.Append(transform.DOLocalMove(GetComponent<RectTransform>().localPosition + route[i], 0.4f));
        }
        // AnimateOff follows the last move, so the two messages bracket the whole walk.
        sequence.AppendCallback(() => { Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.AnimateOff, this, null); });
        return sequence;
    }

    public IEnumerator MoveAnim(List<Vector3> route)
    {

        yield return new WaitForSeconds(0.3f);
    }

    public void StartBlink()
    {
        this.transform.Find("BlinkMask").gameObject.SetActive(true);
        // The mask fades from 0.8 alpha to zero over one second and is hidden when the tween
        // completes.
        this.transform.Find("BlinkMask").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);

        transform.Find("BlinkMask").GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 1f)
            .OnComplete(() => 
            { 
                this.transform.Find("BlinkMask").gameObject.SetActive(false);
            
            });
    }
}
