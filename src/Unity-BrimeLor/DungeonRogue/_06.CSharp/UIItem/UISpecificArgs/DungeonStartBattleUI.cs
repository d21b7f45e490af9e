/*
 * Shows the pre-battle dialog for the battle the battle manager currently holds. It lists each
 * enemy type with its count and turns the title red when the team's position is an elite in the
 * current dungeon. It also shows a hint about how the encounter started and picks a portrait from
 * the team's level and whether it is human. The fight button opens DungeonBattleUI and then closes
 * this dialog. The retreat button tells the battle manager to retreat and then closes it. All
 * contents are rebuilt on every OnDisplay.
 */
using UnityEngine;

using UnityEngine.UI;

using IxraTor.Core;

using IxraTor.Utilities;




using App.Common;

public class DungeonStartBattleUI : UIBase

{
    private Transform EnemyList;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        //获得变量
        EnemyList = Get<Transform>("EnemyListRect");

        //绑定事件
        Utils.SetListener(Get<Button>("BattleBtn").onClick, StartBattle);
        Utils.SetListener(Get<Button>("RetreatBtn").onClick, RetreatBattle);

        //构建敌人
        EnemyTeam enemyTeam = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam;
        //是否危险生物
        bool isdanger = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().currentDungeon.Elites.ContainsKey(enemyTeam.positionId) ? true : false;
        // Each dictionary entry becomes one row: the key builds a DungeonEnemyBase for the name
        // and id, and the value is shown as the count.
        BuildMultipleItem(EnemyList, enemyTeam.EnemyCountDic, (child, info) =>
        {
            DungeonEnemyBase enemyBase = new DungeonEnemyBase(info.Key);
            // The "Image" column of the DungeonEnemy table holds a number used as the sprite's
            // file name, so a value of 5 loads "Pic/Dungeon/Enemy/5".
            int image = Data.Instance.TableAgent.GetInt("DungeonEnemy", enemyBase.enemyId.ToString(), "Image");
            child.transform.Find("Name").GetComponent<Text>().text = enemyBase.Name;
            child.transform.Find("Count").GetComponent<Text>().text = info.Value.ToString();
            child.transform.Find("ImageBg/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Dungeon/Enemy/" + image);
        });

        //危险生物
        if (isdanger)
        {
            // Both branches set the color and the hint's visibility, so a reopened dialog does not
            // keep the look from an earlier battle.
            Get<Text>("Title").color = Color.red;
            Get<Text>("DangerHint").gameObject.SetActive(true);
        }
        else
        {
            Get<Text>("Title").color = Color.white;
            Get<Text>("DangerHint").gameObject.SetActive(false);
        }

        //突袭提示
        if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isSurprise)
        {
            // The checks run in priority order: surprise, then active battle, then stun grenade,
            // then the default. Only the surprise case turns the hint red.
            Get<Text>("SurpriseHint").text = Singleton<Localization>.Instance.GetText("DungeonStartBattleUIScript_Surprise1");
            Get<Text>("SurpriseHint").color = Color.red;
        }
        else if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().activeBattle)
        {
            Get<Text>("SurpriseHint").text = Singleton<Localization>.Instance.GetText("DungeonStartBattleUIScript_Surprise2");
            Get<Text>("SurpriseHint").color = Color.green;
        }
        else if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().hasStunGrenade)
        {
            Get<Text>("SurpriseHint").text = Singleton<Localization>.Instance.GetText("DungeonStartBattleUIScript_Surprise3");
            Get<Text>("SurpriseHint").color = Color.green;
        }
        else
        {
            Get<Text>("SurpriseHint").text = Singleton<Localization>.Instance.GetText("DungeonStartBattleUIScript_Surprise4");
            Get<Text>("SurpriseHint").color = Color.green;
        }

        //敌人图片
        string picName = "Pic/Img/";
        // Levels 0 and 1 map to Weak, 2 maps to Ordinary, and 3 or any other value maps to Strong.
        // A human team at level 4 therefore loads "Pic/Img/Human_Strong".
        switch (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.level)
        {
            case 0:
                picName += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Weak" : "Zombie_Weak";
                break;
            case 1:
                picName += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Weak" : "Zombie_Weak";
                break;
            case 2:
                picName += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Ordinary" : "Zombie_Ordinary";
                break;
            case 3:
                picName += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Strong" : "Zombie_Strong";
                break;
            default:
                picName += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Strong" : "Zombie_Strong";
                break;
        }
        Get<Image>("EnemyImage").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>(picName);
    }
    private void RetreatBattle()
    {
        // The manager is told about the retreat before the dialog closes.
        GameMgr.Get<IDungeonBattleManager>().BattleRetreat();
        MonoSingleton<UIManager>.Instance.Close(this);
    }
    private void StartBattle()
    {
        // The battle screen is opened before this dialog is closed.
        MonoSingleton<UIManager>.Instance.Open("DungeonBattleUI", 2, "", null);
        MonoSingleton<UIManager>.Instance.Close(this);

    }
}
