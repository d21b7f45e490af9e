/*
 * Drives one enemy slot in the battle screen. Init stores the enemy's unique id, loads its picture
 * and wires a click that makes the current party member attack this enemy. Hovering selects the
 * enemy in the battle manager, and leaving sets the selection to -1. Every frame, Update reads the
 * current battle to show the can't-act and selected markers. Each state change dispatches
 * UpdateBattleUI so other views redraw.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DungeonBattleEnemyMono : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    public int UID;
    /// <summary>
    /// Read from the current battle on every access, so clicks and hovers do nothing outside the
    /// player's turn.
    /// </summary>
    bool isReactable
    {
        get
        {
            return GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn;
        }
    }

    public void Init(int _uniqueId, int id, int image)
    {
        UID = _uniqueId; 
        transform.Find("SelectedMarker").gameObject.SetActive(false);
        
        transform.Find("UnitImg").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>($"Pic/Dungeon/Enemy/{image}");
        Utils.SetListener(GetComponent<Button>().onClick, () =>
        {
           // The attack needs, in order, the player's turn, a current member, an attack mode other
           // than None and a successful TryMemberAttack; only then is the UI refresh sent.
           if(isReactable && GameMgr.Get<IDungeonBattleManager>().TryGetCurrentMember(out var member))
            {
                if(member.currentAttackMode != AttackMode.None && GameMgr.Get<IDungeonBattleManager>().TryMemberAttack(member.thisPersonal.PeopleID, UID))
                {
                    Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
                }
            }

        });
    }

    void Update()
    {
        // UID must be a key of the current battle's enemyDic, because this lookup runs every
        // frame.
        var thisEnemy =  GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().enemyDic[UID]; 
        transform.Find("CantAction").gameObject.SetActive(!thisEnemy.ai.canAction);
        transform.Find("SelectedMarker").gameObject.SetActive(GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedEnemy == UID);

    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
       if(isReactable)
        {
            GameMgr.Get<IDungeonBattleManager>().SelectEnemy(UID);
            Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
        }
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(isReactable) { 
            GameMgr.Get<IDungeonBattleManager>().SelectEnemy(-1);
            Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.UpdateBattleUI,this, null);
        }
    }
}
