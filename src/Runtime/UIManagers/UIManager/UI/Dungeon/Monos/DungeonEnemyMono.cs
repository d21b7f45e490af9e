/*
 * Shows one enemy group on the dungeon map at a position id. InitUnit looks up the group in the
 * current dungeon and uses the first enemy's table image as the picture. It tints the button red
 * when the position is listed among the dungeon's elites, then reparents the view to the given
 * transform. Clicking only writes the group's enemy kinds and counts to the Unity log.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IxraTor.Core;
using App.Common;
using DG.Tweening;
using UnityEngine.Rendering;
using Attribute;
using IxraTor.Utilities;
using BayatGames.SaveGameFree;

/// <summary>
/// 地牢中的敌人组的的Ui
/// </summary>
public class DungeonEnemyMono : MonoBehaviour
{
    public string enemyPosId;
    private string imgId;
    public DungeonEnemyMono()
    {
        imgId = "0";
    }
    public void InitUnit(Transform _unitParent,string _posId)
    {
        enemyPosId = _posId;
        // The group's first enemy picks the picture, so allEnemies must hold at least one entry.
        int enemyId = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allEnemyUnits[enemyPosId].allEnemies[0].enemyId;
        int enemyImgId = MonoSingleton<Data>.Instance.TableAgent.GetInt("DungeonEnemy",enemyId.ToString(), "Image");
        if (GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.Elites.ContainsKey(_posId))
        {
            this.transform.Find("EnemyBtn").GetComponent<Image>().color = Color.red;
        }
        this.gameObject.name = _posId;
        transform.Find("EnemyImg").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Dungeon/Enemy/" + enemyImgId);
        Utils.SetListener(this.transform.Find("EnemyBtn").GetComponent<Button>().onClick, () =>
        {
            UnityEngine.Debug.Log($"该小队共有{GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allEnemyUnits[enemyPosId].EnemyCountDic.Count}种敌人");
            foreach (var EnemyCout in GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().allEnemyUnits[enemyPosId].EnemyCountDic)
            {
                UnityEngine.Debug.Log($"敌人Id{EnemyCout.Key}，敌人数量{EnemyCout.Value}");
            }
            

        });
        SetParent(_unitParent);
        
    }
    public void SetParent(Transform parentTrans)
    {
        this.transform.SetParent(parentTrans);
        InitPosition();
    }

    public void InitPosition()
    {
        // Places the view at its new parent's origin.
        GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
    }
}
