/*
 * Shows one party member in the battle screen: Init loads the hero picture by people id and makes
 * a click during the player's turn select that member and refresh the battle UI, while Update
 * shows a marker whenever the member has movement left.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonBattleMemberMono : MonoBehaviour
{
    public int Id;
    bool isReactable { get { return GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn ; } }

    public void Init(int _id)
    {
        Id = _id;
        
        transform.Find("UnitImg").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(Id).ImageId);
        Utils.SetListener(GetComponent<Button>().onClick, () =>
        {
            if(isReactable)
            {
                GameMgr.Get<IDungeonBattleManager>().SelectMember(Id);
                Singleton<MessageManager>.Instance.Get<DungeonMsg>(true).DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
            }
        });
    }

    public void Update()
    {
        // Id must be a key of the current battle's memberDic, because it is read every frame.
        transform.Find("hasMovementMarker").gameObject.SetActive(GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().memberDic[Id].CurrentMovement > 0);
    }

}
