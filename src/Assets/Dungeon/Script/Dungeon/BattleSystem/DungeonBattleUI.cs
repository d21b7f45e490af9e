/*
 * Drives the dungeon battle screen by copying the battle state held by IDungeonBattleManager into
 * unit cards, area hints, member and enemy detail panels, turn text and buttons, and by passing
 * player input back to that manager. Init caches the panel transforms, builds the slot lookup
 * tables, subscribes to the UpdateBattleUI message and then calls UpdateUI, which rebuilds every
 * panel in a fixed order. Most click handlers either call UpdateUI after a successful manager call
 * or dispatch UpdateBattleUI, which loops back into UpdateUI through the subscribed handler.
 * Between refreshes the class keeps the spawned unit card objects, the slot tables and the
 * last-seen turn flag, while the speed setting is stored in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using App.Common;
using IxraTor.Utilities;
using System;

public class DungeonBattleUI : UIBase
{
    //单位框架的父节点
    public Transform BattleFieldParent;
    //我方单位信息
    Transform MemberInfoParent;
    //敌方单位信息
    Transform EnemyInfoParent;
    //回合提示
    Transform TurnInfoHint;
    //回合阻断面板
    Transform TurnMaskPanel;
    //我方单位位置字典
    public Dictionary<string, Transform> AllFriendlyPos;
    //敌方单位位置字典
    public Dictionary<string, Transform> AllEnemyPos;

    //所有己方单位
    public Dictionary<int, GameObject> allMemberGOs;
    //所有敌方单位
    public Dictionary<int, GameObject> allEnemyGOs;

    /// <summary>
    /// Turn flag seen by the previous UpdateTurnInfo call. Comparing against it lets the "your
    /// turn" hint fire once, when the turn changes to the player, instead of on every refresh. It
    /// starts false, so the first refresh that finds a player turn also shows the hint.
    /// </summary>
    bool lastUpdateIsPlayerTurn = false;

    #region 速度设置
    /// <summary>
    /// Battle speed multiplier stored in PlayerPrefs under the key DungeonBattleSpeed, so it
    /// persists across closing the screen and restarting the game.
    /// </summary>
    public int DungeonBattleSpeed
    {
        get
        {
            // On first read the default 1 is written, so a fresh install reads 1 rather than
            // GetInt's missing-key default of 0.
            if (!PlayerPrefs.HasKey("DungeonBattleSpeed"))
            {
                PlayerPrefs.SetInt("DungeonBattleSpeed", 1);
            }
            return PlayerPrefs.GetInt("DungeonBattleSpeed");
        }
        set
        {
            // Any int is stored as given; the setter does not restrict it to the values
            // ChangeSpeed cycles through.
            PlayerPrefs.SetInt("DungeonBattleSpeed", value);
        }
    }


    #endregion

    #region 逻辑属性
    bool isInPlayerTurn
    {
        get
        {
            // Read live from the manager on every access, so each use within one refresh sees the
            // current turn rather than a cached value.
            return GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn;
        }
    }

    //当前可不可以撤退
    bool canRetreat
    {
        get
        {
            // The disable reasons are discarded; only the yes/no answer is needed to enable the
            // retreat button.
            List<int> disableReason;
            // Because of short-circuit evaluation, CanBattleRetreat is not even called outside the
            // player's turn, and retreat is then unavailable.
            return isInPlayerTurn && GameMgr.Get<IDungeonBattleManager>().CanBattleRetreat(out disableReason);
        }
    }
    #endregion

    #region 界面更新回调
    public override void OnDisplay(object args)
    {
        // Init runs on every display, so reopening the screen rebuilds the slot tables and unit
        // dictionaries from the current battle.
        base.OnDisplay(args);
        Init();
    }

    protected override void OnClose()
    {
        // The dictionaries are null until Init has run, hence the checks. Only the card objects
        // this class spawned are destroyed; the dictionaries are left in place and replaced by the
        // next Init.
        if (allMemberGOs!=null)
        {
            foreach (var item in allMemberGOs.Values)
            {
                Destroy(item);
            }
        }
        if (allEnemyGOs!=null)
        {
            foreach (var item in allEnemyGOs.Values)
            {
                Destroy(item);
            }
        }
        base.OnClose();
    }

    #endregion

    #region 界面初始化，注册事件等
    //副本战斗系统初始化
    public void Init()
    {
        //赋值
        BattleFieldParent = Get<Transform>("BattleFieldPivot");
        // Transforms are looked up by name through Get and cached; the update methods below rely
        // on these names existing in the loaded layout.
        MemberInfoParent = Get<Transform>("MemberInfoArea");
        EnemyInfoParent = Get<Transform>("EnemyInfoArea");
        TurnInfoHint = Get<Transform>("TurnHint");
        TurnMaskPanel = Get<Transform>("TurnMaskPanel");

        // Fresh dictionaries drop any card references from a previous display; the card objects
        // themselves were destroyed in OnClose.
        allMemberGOs = new Dictionary<int, GameObject>();
        allEnemyGOs = new Dictionary<int, GameObject>();
         
        //初始化我方活动区域的位置
        AllFriendlyPos = new Dictionary<string, Transform>();
        // Each cell of the battle's 2D FriendlyPosArray gets a slot key "area_position". The first
        // dimension is the area index and the second is the slot inside that area. For example,
        // area 3, slot 1 becomes "3_1", mapped to the transform 3/UnitArea/FriendlyUnits/FriPos1
        // under BattleFieldPivot.
        for (int i = 0; i < GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().FriendlyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().FriendlyPosArray.GetLength(1); j++)
            {
                // Keys are unique per (i, j), so Add cannot collide here. UpdateMemberUnits builds
                // keys in the same format from TryGetMemberPos to find a card's slot.
                AllFriendlyPos.Add(string.Format("{0}_{1}", i, j), GetPosTransformByIndex(i, j, true));
            }
        }
        //初始化敌方活动区域的位置
        AllEnemyPos = new Dictionary<string, Transform>();
        // Same layout for enemies, with slot transforms under EnemyUnits/EnePos instead.
        for (int i = 0; i < GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().EnemyPosArray.GetLength(0); i++)
        {
            for (int j = 0; j < GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().EnemyPosArray.GetLength(1); j++)
            {
                AllEnemyPos.Add(string.Format("{0}_{1}", i, j), GetPosTransformByIndex(i, j, false));
            }
        }

        //清空之前的消息监听事件
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().RemoveAbout(this);
        //监听消息
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().RegisterHandler(DungeonMsg.UpdateBattleUI,
            (sender,e) =>
            {
                // Sender and arguments are ignored. Any UpdateBattleUI dispatch, including the
                // ones sent by RetreatBtn, ChangeSpeed and the skill dialog in this class, becomes
                // a full UpdateUI.
                UpdateUI();
            });
        //初始化敌人图片
        InitEnemyImage();
        //注册按键
        RgstBtn();
        // The first refresh runs before the surprise check, so the field is already populated when
        // control passes to the enemy.
        UpdateUI();
        // In a surprise battle the enemy acts first: the turn is handed over immediately and the
        // enemy action coroutine starts, just as when the Next button is pressed.
        if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isSurprise)
        {
            SwitchToEnemyTurn();
        }
    }

    //初始化图片
    private void InitEnemyImage()
    {
        // Chooses the team picture from the enemy team's level and whether it is human. Levels 0
        // and 1 share the Weak image and 2 uses Ordinary. Level 3 and every other value, negatives
        // included, fall to Strong; for example, a non-human team of level 5 loads
        // Pic/Img/Zombie_Strong.
        string sprPath = "Pic/Img/";
        switch (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.level)
        {
            case 0:
                sprPath += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Weak" : "Zombie_Weak";
                break;
            case 1:
                sprPath += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Weak" : "Zombie_Weak";
                break;
            case 2:
                sprPath += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Ordinary" : "Zombie_Ordinary";
                break;
            case 3:
                sprPath += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Strong" : "Zombie_Strong";
                break;
            default:
                sprPath += GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman ? "Human_Strong" : "Zombie_Strong";
                break;
        }
        // AllEnemyImage is one picture for the whole enemy team, separate from the per-unit cards.
        Get<Image>("AllEnemyImage").sprite = ResourceManager.Instance.Load<Sprite>(sprPath);
    }

    #endregion

    #region 界面更新相关方法
    //标记刷新页面
    public void UpdateUI()
    {
        // CalAllPeople runs first so the member panels read values after that recalculation. The
        // unit, info, hint, turn and button refreshes then follow.
        GameMgr.Get<IPeopleEvent>().CalAllPeople();
        UpdateMemberUnits();
        UpdateEnemyUnits();
        UpdateMemberInfo();
        UpdateEnemyInfo();
        UpdateBattleFieldHint();
        UpdateTurnInfo();
        UpdateButton();
    }

    #region 刷新单位方面
    //根据逻辑层刷新单位框架相关
    public void UpdateMemberUnits()
    {
        // Reconciles the spawned member cards with the battle's memberDic in two passes. Ids to
        // drop are collected first and removed afterwards, because removing entries from
        // allMemberGOs while enumerating it would throw InvalidOperationException.
        List<int> destroyUnitIds = new List<int>();
        //先遍历一次,看已经存在的框架中有没有不在逻辑层的单位
        foreach (var kv in allMemberGOs)
        {
            // A card whose id is no longer a key of memberDic belongs to a member that has left
            // the battle state.
            if (!GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().memberDic.ContainsKey(kv.Key))
            {
                destroyUnitIds.Add(kv.Key);
            }
        }
        foreach (var item in destroyUnitIds)
        {
            Destroy(allMemberGOs[item]);
            allMemberGOs.Remove(item);
        }
        //再遍历一次,看存在逻辑层的单位在画面中有没有显示出来
        foreach (var kv in GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().memberDic)
        {
            // For a member without a card, the code looks up the member's area and slot, spawns
            // the Dungeon_BattleMember prefab directly under that slot transform and stores it
            // under the member id.
            if (!allMemberGOs.ContainsKey(kv.Key))
            {
                int areaIndex;
                int areaPos;
                if (GameMgr.Get<IDungeonBattleManager>().TryGetMemberPos(kv.Key, out areaIndex, out areaPos))
                {
                    if (!AllFriendlyPos.ContainsKey(string.Format("{0}_{1}", areaIndex, areaPos)))
                    {
                        Debug.LogError("创建友方单位出错");
                    }
                    GameObject unitTemp = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Dungeon_BattleMember"), AllFriendlyPos[string.Format("{0}_{1}", areaIndex, areaPos)]);
                    // The card is initialised with the member id, the same key used by memberDic
                    // and allMemberGOs.
                    unitTemp.GetComponent<DungeonBattleMemberMono>().Init(kv.Key);
                    allMemberGOs.Add(kv.Key, unitTemp);
                }
                else
                {
                    Debug.LogError("创建友方单位出错");
                }
            }
            else
            {
                if (kv.Value.isDead)
                {
                    //如果发现死了的话直接移除掉
                    destroyUnitIds.Add(kv.Key);
                }
                int areaIndex;
                int areaPos;
                // An existing card is reparented to the member's current slot and centred by
                // zeroing localPosition. Forward and backward moves made in the manager therefore
                // show up on the next refresh without recreating the card.
                if (GameMgr.Get<IDungeonBattleManager>().TryGetMemberPos(kv.Key, out areaIndex, out areaPos))
                {
                    allMemberGOs[kv.Key].transform.SetParent(AllFriendlyPos[string.Format("{0}_{1}", areaIndex, areaPos)]);
                    allMemberGOs[kv.Key].GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
                }
            }
        }
    }

    //根据逻辑层刷新单位框架相关
    public void UpdateEnemyUnits()
    {
        // Mirrors UpdateMemberUnits for enemyDic and allEnemyGOs, with the same
        // collect-then-remove pass so the dictionary is not modified during enumeration.
        List<int> destroyUnitIds = new List<int>();
        //先遍历一次,看已经存在的框架中有没有不在逻辑层的单位
        foreach (var kv in allEnemyGOs)
        {
            if (!GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().enemyDic.ContainsKey(kv.Key))
            {
                destroyUnitIds.Add(kv.Key);
            }
        }
        foreach (var item in destroyUnitIds)
        {
            Destroy(allEnemyGOs[item]);
            allEnemyGOs.Remove(item);
        }
        //再遍历一次,看存在逻辑层的单位在画面中有没有显示出来
        foreach (var kv in GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().enemyDic)
        {
            if (!allEnemyGOs.ContainsKey(kv.Key))
            {
                int areaIndex;
                int areaPos;
                if (GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(kv.Key, out areaIndex, out areaPos))
                {
                    if (!AllEnemyPos.ContainsKey(string.Format("{0}_{1}", areaIndex, areaPos)))
                    {
                        Debug.LogError("创建敌方单位出错");
                    }
                    GameObject unitTemp = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/UI/Dungeon_BattleEnemy"), AllEnemyPos[string.Format("{0}_{1}", areaIndex, areaPos)]);
                    //---生成时候Image的传参
                    int img = Data.Instance.TableAgent.GetInt("DungeonEnemy", kv.Value.enemyId.ToString(), "Image");
                    // The picture index comes from the DungeonEnemy table row keyed by enemyId,
                    // column Image. The card receives its battle key, the enemy type id and that
                    // picture index.
                    unitTemp.GetComponent<DungeonBattleEnemyMono>().Init(kv.Key, kv.Value.enemyId, img);
                    allEnemyGOs.Add(kv.Key, unitTemp);
                }
                else
                {
                    Debug.LogError("创建敌方单位出错");
                }
            }
            else
            {
                int areaIndex;
                int areaPos;
                // Enemy cards are reparented and centred on their current slot in the same way as
                // member cards.
                if (GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(kv.Key, out areaIndex, out areaPos))
                {
                    allEnemyGOs[kv.Key].transform.SetParent(AllEnemyPos[string.Format("{0}_{1}", areaIndex, areaPos)]);
                    allEnemyGOs[kv.Key].GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
                }
            }
        }
    }

    #endregion

    #region 刷新战场文字提示部分
    //刷新战场中文字提示，和战斗有关部分
    public void UpdateBattleFieldHint()
    {
        // Refreshes the ten battlefield areas: the control-state label, the distance from the
        // selected member, that member's attack-range marker and the selected enemy's reach
        // marker. A value of -1 for either selection means nothing is selected.
        int currentMemberId = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedMember;
        // currentMemberDB is only valid when isExist is true; every read of it below sits inside
        // that check.
        bool isExist = GameMgr.Get<IDungeonBattleManager>().TryGetCurrentMember(out var currentMemberDB);
        // GetAllArea builds its list of ten areas anew on each call, so the loop always runs over
        // areas 0 to 9.
        for (int i = 0; i < GetAllArea().Count; i++)
        {
            {//刷新区域名
                string state = "";
                // Each area's control state maps to a localised label; an unrecognised state falls
                // back to the neutral text.
                AreaState areaState = GameMgr.Get<IDungeonBattleManager>().CheckAreaState(i);
                switch (areaState)
                {
                    case AreaState.None:
                        state = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_Neutralized");
                        break;
                    case AreaState.Friendly:
                        state = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_FriendlyControl");
                        break;
                    case AreaState.Enemy:
                        state = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_EnemyControl");
                        break;
                    case AreaState.Conflict:
                        state = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_Conflict");
                        break;
                    default:
                        state = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_Neutralized");
                        break;
                }
                GetAllArea()[i].Find("AreaStateHint").GetComponent<Text>().text = state;
            }
            {//刷新距离提示
                // Distance hints exist only while a member is selected. The attack-range marker is
                // cleared first and turned back on below only when it applies.
                GetAllArea()[i].Find("BottomHints").gameObject.SetActive(isExist);
                GetAllArea()[i].Find("AttackRangeMarker").gameObject.SetActive(false);
                if (isExist)
                {
                    string str = "";
                    if (GameMgr.Get<IDungeonBattleManager>().TryGetMemberPos(currentMemberId, out var areaIndex, out var pos))
                    {
                        // Distance is shown one-based: for a member in area 2, area 2 reads 1 and
                        // area 5 reads |5 - 2| + 1 = 4. If the member has no position, the text
                        // stays empty.
                        int range = Mathf.Abs(i - areaIndex) + 1;
                        str = range.ToString();
                    }
                    GetAllArea()[i].Find("BottomHints/RangeHint").GetComponent<Text>().text = str;
                    if (currentMemberDB.currentAttackMode != AttackMode.None)
                    {
                        // The marker compares the zero-based distance with the member's current
                        // attack range, inclusive at both ends, and is only evaluated while an
                        // attack mode is chosen. For example, with min 1 and max 2 from area 4,
                        // areas 2, 3, 5 and 6 are marked but area 4 itself is not.
                        GetAllArea()[i].Find("AttackRangeMarker").gameObject.SetActive(Mathf.Abs(i - areaIndex) <= currentMemberDB.CurrentAttackRangeMax && Mathf.Abs(i - areaIndex) >= currentMemberDB.CurrentAttackRangeMin);
                    }
                }
            }
            {//刷新敌方攻击范围
                // The selected enemy's reach is marked only during the player's turn, as a
                // zero-based distance up to its AttackRange. For example, an enemy in area 7 with
                // AttackRange 1 marks areas 6 to 8.
                GetAllArea()[i].Find("EnemyAttackRangeMarker").gameObject.SetActive(false);
                int currentEnemyId = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedEnemy;
                if (currentEnemyId != -1 && GameMgr.Get<IDungeonBattleManager>().TryGetEnemyPos(currentEnemyId, out var enemyAreaIndex, out var enemyPos))
                {
                    if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn)
                    {
                        GetAllArea()[i].Find("EnemyAttackRangeMarker").gameObject.SetActive(Mathf.Abs(i - enemyAreaIndex) <= GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().enemyDic[currentEnemyId].AttackRange);
                    }
                }
            }

        }
    }


    #endregion

    #region 刷新战斗详情面板
    //刷新战斗详情面板
    public void UpdateMemberInfo()
    {
        {//角色头像区域
            // -1 means no member is selected: the details are hidden and the placeholder text
            // tells whose turn it is.
            if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedMember == -1)
            {
                MemberInfoParent.Find("MemberInfo").gameObject.SetActive(false);
                MemberInfoParent.Find("NoMemberHint").gameObject.SetActive(true);
                MemberInfoParent.Find("NoMemberHint/Text").GetComponent<Text>().text = isInPlayerTurn ? Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_MyTurnMove") : Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_EnemyTurnMove");
            }
            else
            {
                MemberInfoParent.Find("MemberInfo").gameObject.SetActive(true);
                MemberInfoParent.Find("NoMemberHint").gameObject.SetActive(false);
                // Precondition: the selected id must be a key of memberDic, otherwise this indexer
                // throws KeyNotFoundException. personalTemp is captured by the handlers registered
                // below, so each handler acts on the member that was selected at the last refresh.
                DungeonPersonal personalTemp = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().memberDic[GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedMember];
                //当前操作人名
                MemberInfoParent.Find("MemberInfo/Hero/HeroNameBG/HeroName").GetComponent<Text>().text = personalTemp.thisPersonal.Name; 
                //当前操作人头像
                MemberInfoParent.Find("MemberInfo/Hero/HeroImage").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Hero/" + personalTemp.thisPersonal.ImageId);
                {//当前战斗单位的状态数据
                    // Each stat text sits on a button of the same name, and SetParamsButton
                    // attaches a help popup with the matching localised description.
                    string DataPath = "MemberInfo/Info/Data";
                    //移动力
                    MemberInfoParent.Find(DataPath + "/Movement").GetComponent<Text>().text = $"{personalTemp.CurrentMovement}/{personalTemp.MaxMovement_Dungeon}";
                    SetParamsButton("Movement", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoActionPoint"));
                    //近战伤害
                    MemberInfoParent.Find(DataPath + "/Attack").GetComponent<Text>().text = $"{personalTemp.Attack_Dungeon}";
                    SetParamsButton("Attack", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoCombatPoint"));
                    //防御力
                    MemberInfoParent.Find(DataPath + "/Defence").GetComponent<Text>().text = $"{personalTemp.Defence_Dungeon}%";
                    SetParamsButton("Defence", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoDefPoint"));
                    {
                        //射击距离
                        //射击消耗
                        //射击伤害
                        if (personalTemp.thisPersonal.Equip.ContainsKey("Gun"))
                        {
                            // Shooting stats are shown only when a Gun is equipped. Ranges are
                            // stored zero-based and shown one-based, so ShootRangeMin 0 and
                            // ShootRangeMax 2 display as "1-3".
                            MemberInfoParent.Find(DataPath + "/ShootCost").gameObject.SetActive(true);
                            MemberInfoParent.Find(DataPath + "/ShootDamage").gameObject.SetActive(true);
                            MemberInfoParent.Find(DataPath + "/ShootRange").gameObject.SetActive(true);
                            string str = "0";
                            str = $"{personalTemp.ShootRangeMin + 1}-{personalTemp.ShootRangeMax + 1}";
                            MemberInfoParent.Find(DataPath + "/ShootRange").GetComponent<Text>().text = str;
                            SetParamsButton("ShootRange", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoShootDistance"));
                            // Bullet cost and damage are read from the Personal record (Shoot,
                            // Damage), while movement, attack and defence come from the
                            // battle-side DungeonPersonal.
                            MemberInfoParent.Find(DataPath + "/ShootCost").GetComponent<Text>().text = $"{personalTemp.thisPersonal.Shoot}";
                            SetParamsButton("ShootCost", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoBulletConsumption"));
                            MemberInfoParent.Find(DataPath + "/ShootDamage").GetComponent<Text>().text = $"{personalTemp.thisPersonal.Damage}";
                            SetParamsButton("ShootDamage", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoBulletDamage"));
                        }
                        else
                        {
                            MemberInfoParent.Find(DataPath + "/ShootRange").gameObject.SetActive(false);
                            MemberInfoParent.Find(DataPath + "/ShootCost").gameObject.SetActive(false);
                            MemberInfoParent.Find(DataPath + "/ShootDamage").gameObject.SetActive(false);
                        }

                    }
                }
                #region 宠物
                // The pet slot follows the same show-or-disable pattern as UpdateEquip. Its button
                // listeners are cleared before adding, so only the current pet's dialog stays
                // attached.
                if (personalTemp.thisPersonal.Equip.ContainsKey("Pet"))
                {
                    Equip _Pet = personalTemp.thisPersonal.Equip["Pet"];
                    MemberInfoParent.Find("MemberInfo/Pet/PetImage").GetComponent<Image>().gameObject.SetActive(true);
                    MemberInfoParent.Find("MemberInfo/Pet/PetBtn").GetComponent<Button>().interactable = true;
                    //显示装备状态
                    MemberInfoParent.Find("MemberInfo/Pet/PetImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(_Pet);
                    MemberInfoParent.Find("MemberInfo/Pet/PetBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                    MemberInfoParent.Find("MemberInfo/Pet/PetBtn").GetComponent<Button>().onClick.AddListener(
                        () =>
                        {
                            // The dialog shows the pet's name and description with a single
                            // confirm button that does nothing further.
                            UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", _Pet.Name + "\r\n" + _Pet.Description, null, "Common_Confirm", () =>
                            {
                            }));
                        });
                }
                else
                {
                    MemberInfoParent.Find("MemberInfo/Pet/PetImage").GetComponent<Image>().gameObject.SetActive(false);
                    MemberInfoParent.Find("MemberInfo/Pet/PetBtn").GetComponent<Button>().interactable = false;
                }
                #endregion


                {//装备部分
                    // Gun, HandFight and Throw serve as both the Equip key and the child name
                    // under MemberInfo/Equip, so the layout needs one child per slot with exactly
                    // these names.
                    UpdateEquip(MemberInfoParent.Find("MemberInfo"), personalTemp.thisPersonal, "Gun", personalTemp.thisPersonal.Equip.ContainsKey("Gun"));
                    UpdateEquip(MemberInfoParent.Find("MemberInfo"), personalTemp.thisPersonal, "HandFight", personalTemp.thisPersonal.Equip.ContainsKey("HandFight"));
                    UpdateEquip(MemberInfoParent.Find("MemberInfo"), personalTemp.thisPersonal, "Throw", personalTemp.thisPersonal.Equip.ContainsKey("Throw"));

                    #region 刷新背包物品
                    // The lambda fills one backpack entry from one item: the icon, the count, and
                    // a button that opens the use dialog. Its old listeners are removed first so a
                    // reused entry does not keep the previous item's handler.
                    this.BuildMultipleItem<Items>(MemberInfoParent.Find("MemberInfo/Backpack/BPScrollView/Viewport/Content_Property"), GameMgr.Get<IDungeonCityManager>().GetProperty(personalTemp.thisPersonal.PeopleID), (GameObject propertyGO, Items personalProperty) =>
                    {
                        propertyGO.transform.Find("PropertyImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(personalProperty);
                        //物品数量
                        propertyGO.transform.Find("PropertyAmount").GetComponent<Text>().text = $"{personalProperty.GoodsCout}";
                        //物品点击事件
                        propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.RemoveAllListeners();
                        propertyGO.transform.Find("PropertyButton").GetComponent<Button>().onClick.AddListener(
                            () =>
                            {
                                // Descriptions stored with the literal backslash sequence \r\n are
                                // converted to real line breaks before display. The two labels
                                // pair by position with the two actions: Use first, then Cancel,
                                // which does nothing.
                                UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", personalProperty.Description.Replace(@"\r\n", "\r\n"),
                                    null, new List<string> { Singleton<Localization>.Instance.GetText("Key_Use"), Singleton<Localization>.Instance.GetText("Common_Cancel") }, new List<Action> {
                                        () =>
                                        {
                                            //使用物品
                                            if (GameMgr.Get<IDungeonBattleManager>().TryMemberUseItemInBattle(personalTemp.thisPersonal.PeopleID, personalProperty.ID))
                                            {
                                                // After a successful use the whole screen refreshes.
                                                // A refused use opens the DungeonBattleUIScript_NoAP
                                                // text instead and leaves the panels unchanged.
                                                UpdateUI();
                                            }
                                            else
                                            {
                                                UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_NoAP")));
                                            }
                                        },
                                        ()=> { } }));
                            });
                    });
                    #endregion
                }
                #region 角色的HP
                 MemberInfoParent.Find("MemberInfo/HP/SliderBase/NumHint").GetComponent<Text>().text = $"{personalTemp.CurrentHealth}/{personalTemp.HealthPointMax}";
                // The casts make this a float division, so 30 of 120 gives 0.25; with integer
                // fields it would otherwise truncate to 0.
                MemberInfoParent.Find("MemberInfo/HP/SliderBase/Slider").GetComponent<Slider>().value = (float)personalTemp.CurrentHealth / (float)personalTemp.HealthPointMax;
                // The fill colour follows PeopleState rather than the health ratio: green for
                // state 0, red for any other state.
                MemberInfoParent.Find("MemberInfo/HP/SliderBase/Slider").GetComponent<Slider>().fillRect.GetComponent<Image>().color = (personalTemp.thisPersonal.PeopleState == 0) ? Color.green : Color.red;
                #endregion
                #region 角色状态

                UpdateStatus(personalTemp.thisPersonal);

                #endregion
                {//命令部分
                    string commandPath = "MemberInfo/CommandArea";
                    // The command handlers are rebuilt only during the player's turn; in the other
                    // turn the whole command area is deactivated instead, so its buttons receive
                    // no clicks.
                    if (isInPlayerTurn)
                    {
                        MemberInfoParent.Find(commandPath).gameObject.SetActive(true);


                        {//向前走
                            // The button's enabled state comes from CanMemberMoveForward, and the
                            // disable reason is not shown. On click, TryMemberMoveForward runs and
                            // the screen refreshes only if it reports success.
                            bool canMove = GameMgr.Get<IDungeonBattleManager>().CanMemberMoveForward(personalTemp.thisPersonal.PeopleID, out int disableReason);
                            MemberInfoParent.Find(commandPath + "/Forward").GetComponent<Button>().interactable = canMove;
                            Utils.SetListener(MemberInfoParent.Find(commandPath + "/Forward").GetComponent<Button>().onClick, () =>
                            {
                                if (GameMgr.Get<IDungeonBattleManager>().TryMemberMoveForward(personalTemp.thisPersonal.PeopleID))
                                {
                                    UpdateUI();
                                }
                            });
                        }
                        {//向后走
                            // This local canRetreat shadows the class property of the same name
                            // and refers only to moving this member backward.
                            bool canRetreat = GameMgr.Get<IDungeonBattleManager>().CanMemberMoveBackward(personalTemp.thisPersonal.PeopleID, out int disableReason);
                            MemberInfoParent.Find(commandPath + "/Backward").GetComponent<Button>().interactable = canRetreat;
                            Utils.SetListener(MemberInfoParent.Find(commandPath + "/Backward").GetComponent<Button>().onClick, () =>
                            {
                                if (GameMgr.Get<IDungeonBattleManager>().TryMemberMoveBackward(personalTemp.thisPersonal.PeopleID))
                                {
                                    UpdateUI();
                                }
                            });
                        }

                        #region 防御
                        {//防御
                            // Defend follows the same check-then-try pattern as movement.
                            bool canDefend = GameMgr.Get<IDungeonBattleManager>().CanMemberDefend(personalTemp.thisPersonal.PeopleID);
                            MemberInfoParent.Find(commandPath + "/Defend").GetComponent<Button>().interactable = canDefend;
                            Utils.SetListener(MemberInfoParent.Find(commandPath + "/Defend").GetComponent<Button>().onClick,
                                () =>
                                {
                                    if (GameMgr.Get<IDungeonBattleManager>().TryMemberDefend(personalTemp.thisPersonal.PeopleID))
                                    {
                                        UpdateUI();
                                    }
                                });
                        }
                        #endregion

                        #region 技能

                        #region 技能界面监听
                        Utils.SetListener(
                            MemberInfoParent.Find(commandPath + "/Skill").GetComponent<Button>().onClick,
                                () =>
                                {
                                    // The skill is looked up at click time, not at refresh time,
                                    // from this member's entry in the current dungeon's
                                    // MemberAdditions, which must contain the PeopleID. Its
                                    // description comes from the DungeonSkill table, and an empty
                                    // description falls back to the localised no-skill text.
                                    int _skillId = GameMgr.Get<IDungeonCityManager>().GetCurrentDungeon().MemberAdditions[personalTemp.thisPersonal.PeopleID].SkillId;
                                    string _descriptionString = Data.Instance.TableAgent.GetString("DungeonSkill", _skillId.ToString(), "Description");
                                    if (_descriptionString == "")
                                    {
                                        _descriptionString = Singleton<Localization>.Instance.GetText("DungeonUIScript_NoSkill2");
                                    }
                                    // Labels and actions pair by position. The first button,
                                    // Common_Cancel, does nothing. The second runs the skill
                                    // selector for this member and then broadcasts UpdateBattleUI,
                                    // which refreshes the screen through the handler registered in
                                    // Init.
                                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("Common_SkillInfo"), _descriptionString
                                        , null, new List<string> { "Common_Cancel", "Common_Confirm" }, new List<Action>()
                                    {
                                        ()=> { },
                                        ()=> { MemberBattleSkillMixin.SkillSelector(GameMgr.Get<IDungeonBattleManager>(),personalTemp.thisPersonal.PeopleID); Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);}
                                        ,}));
                                }
                                );
                        #endregion

                        #endregion

                        {//切换攻击方式
                            Transform commandPanel = MemberInfoParent.Find(commandPath + "/AttackList");
                            Toggle Hit = commandPanel.Find("Hit").GetComponent<Toggle>();
                            // SetIsOnWithoutNotify syncs the four toggles to the stored attack
                            // mode without firing onValueChanged, so a refresh cannot trigger a
                            // mode switch and another UpdateUI. A toggle shows as on only when its
                            // mode is the current one and that attack is still allowed.
                            Hit.SetIsOnWithoutNotify(personalTemp.currentAttackMode == AttackMode.Hit && GameMgr.Get<IDungeonBattleManager>().CanMemberHit(personalTemp.Id, out var disableHitReason));
                            Toggle Strike = commandPanel.Find("Strike").GetComponent<Toggle>();
                            Strike.SetIsOnWithoutNotify(personalTemp.currentAttackMode == AttackMode.Strike && GameMgr.Get<IDungeonBattleManager>().CanMemberStrike(personalTemp.Id, out var disableStrikeReason));
                            Toggle Shoot = commandPanel.Find("Shoot").GetComponent<Toggle>();
                            Shoot.SetIsOnWithoutNotify(personalTemp.currentAttackMode == AttackMode.Shoot && GameMgr.Get<IDungeonBattleManager>().CanMemberShoot(personalTemp.Id, out var disableShootReason));
                            Toggle Throw = commandPanel.Find("Throw").GetComponent<Toggle>();
                            Throw.SetIsOnWithoutNotify(personalTemp.currentAttackMode == AttackMode.Throw && GameMgr.Get<IDungeonBattleManager>().CanMemberThrow(personalTemp.Id, out var disableThrowReason));
                            // When the attack is allowed, turning the toggle on selects its mode
                            // and turning it off resets to AttackMode.None; both are followed by a
                            // refresh. Runtime listeners are cleared first, so the captured member
                            // is always the one from this refresh.
                            if (GameMgr.Get<IDungeonBattleManager>().CanMemberHit(personalTemp.thisPersonal.PeopleID, out var ReasonHit))
                            {
                                Hit.onValueChanged.RemoveAllListeners();
                                Hit.onValueChanged.AddListener((value) =>
                                {
                                    if (value)
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.Hit);
                                    }
                                    else
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.None);
                                    }
                                    UpdateUI();
                                });
                            }
                            else
                            {
                                // When the attack is not allowed, any change opens a dialog with
                                // the reason (empty if none was given) and sets the toggle back to
                                // off without notifying, leaving the stored mode untouched.
                                Hit.onValueChanged.RemoveAllListeners();
                                Hit.onValueChanged.AddListener((value) =>
                                {
                                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", ReasonHit ?? "", null, "Common_Confirm", () => { }));
                                    Hit.SetIsOnWithoutNotify(false);
                                });
                            }

                            // Strike, Shoot and Throw repeat the same allowed and blocked wiring,
                            // each with its own check and reason.
                            if (GameMgr.Get<IDungeonBattleManager>().CanMemberStrike(personalTemp.thisPersonal.PeopleID, out var ReasonStrike))
                            {
                                Strike.onValueChanged.RemoveAllListeners();
                                Strike.onValueChanged.AddListener((value) =>
                                {
                                    if (value)
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.Strike);
                                    }
                                    else
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.None);
                                    }
                                    UpdateUI();
                                });
                            }
                            else
                            {
                                Strike.onValueChanged.RemoveAllListeners();
                                Strike.onValueChanged.AddListener((value) =>
                                {
                                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", ReasonStrike ?? "", null, "Common_Confirm", () => { }));
                                    Strike.SetIsOnWithoutNotify(false);
                                });
                            }

                            if (GameMgr.Get<IDungeonBattleManager>().CanMemberShoot(personalTemp.thisPersonal.PeopleID, out var ReasonShoot))
                            {
                                Shoot.onValueChanged.RemoveAllListeners();
                                Shoot.onValueChanged.AddListener((value) =>
                                {
                                    if (value)
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.Shoot);
                                    }
                                    else
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.None);
                                    }
                                    UpdateUI();
                                });
                            }
                            else
                            {
                                Shoot.onValueChanged.RemoveAllListeners();
                                Shoot.onValueChanged.AddListener((value) =>
                                {
                                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", ReasonShoot, null, "Common_Confirm", () => { }));
                                    Shoot.SetIsOnWithoutNotify(false);
                                });
                            }

                            if (GameMgr.Get<IDungeonBattleManager>().CanMemberThrow(personalTemp.thisPersonal.PeopleID, out var ReasonThrow))
                            {
                                Throw.onValueChanged.RemoveAllListeners();
                                Throw.onValueChanged.AddListener((value) =>
                                {
                                    if (value)
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.Throw);
                                    }
                                    else
                                    {
                                        GameMgr.Get<IDungeonBattleManager>().SwitchAttackMode(personalTemp.thisPersonal.PeopleID, AttackMode.None);
                                    }
                                    UpdateUI();
                                });
                            }
                            else
                            {
                                Throw.onValueChanged.RemoveAllListeners();
                                Throw.onValueChanged.AddListener((value) =>
                                {
                                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", ReasonThrow, null, "Common_Confirm", () => { }));
                                    Throw.SetIsOnWithoutNotify(false);
                                });
                            }
                        }

                    }
                    else
                    {
                        MemberInfoParent.Find(commandPath).gameObject.SetActive(false);
                    }

                    // The skill help button is wired on every refresh that has a member selected,
                    // whatever the turn. Its help text joins the four attack-type explanations in
                    // order: tap, thump, shoot and throw.
                    string SkillQuestion = "MemberInfo/Questions/SkillQuestion";
                    //---添加对SkillQuestion的按键事件
                    Utils.SetListener(MemberInfoParent.Find(SkillQuestion).GetComponent<Button>().onClick,
                             () =>
                             {
                                 UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Key_Help",
                                 Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoTap") +
                                 Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoThump") +
                                 Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoShoot") +
                                 Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoThrow"), null, "Common_Confirm", () => { }));
                             });
                }

            }
        }
    }

    #region 面板参数部分
    private void UpdateStatus(Personal personal)
    {
        // Status badges under HeroState are toggled by thresholds on the person's maximum values.
        // The delighted badge shows while Mood is below the mood maximum times the DelightedRate
        // value from the Base table.
        this.Get<Transform>("HeroState").Find("DelightedStatusText").gameObject.SetActive(personal.Mood < HardCode.Get_People_Mood_Max(personal) * Data.Instance.TableAgent.GetFloat("Base", "DelightedRate", "Value"));
        SetStatusButton("DelightedStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoHappy"));

        // Mood bands: from 70% up to but excluding 90% of the maximum shows MoodStatusText, and
        // 90% and above shows MoodMaxStatusText. With a maximum of 100, mood 75 shows the first
        // badge and 92 the second; the two never show together.
        this.Get<Transform>("HeroState").Find("MoodStatusText").gameObject.SetActive(personal.Mood >= HardCode.Get_People_Mood_Max(personal) * 0.7f && personal.Mood < HardCode.Get_People_Mood_Max(personal) * 0.9f);
        // Fatigue uses the same scheme at 70% and 95%: FatigueStatusText covers 70% up to but
        // excluding 95%, and FatigueMaxStatusText covers 95% and above.
        this.Get<Transform>("HeroState").Find("FatigueMaxStatusText").gameObject.SetActive(personal.Fatigue >= HardCode.Get_People_Fatigue_Max(personal) * 0.95f);
        this.Get<Transform>("HeroState").Find("FatigueStatusText").gameObject.SetActive(personal.Fatigue >= HardCode.Get_People_Fatigue_Max(personal) * 0.7f && personal.Fatigue < HardCode.Get_People_Fatigue_Max(personal) * 0.95f);
        this.Get<Transform>("HeroState").Find("MoodMaxStatusText").gameObject.SetActive(personal.Mood >= HardCode.Get_People_Mood_Max(personal) * 0.9f);
        // Hunger and thirst badges appear only once the value reaches its maximum.
        this.Get<Transform>("HeroState").Find("HungryStatusText").gameObject.SetActive(personal.Hungry >= HardCode.Get_People_Hungry_Max(personal));
        this.Get<Transform>("HeroState").Find("ThirstyStatusText").gameObject.SetActive(personal.Thirsty >= HardCode.Get_People_Thirsty_Max(personal));
        // PeopleState 1 shows the injured badge. OverloadState 1 and 2 select different overload
        // badges, so at most one of the two is on.
        this.Get<Transform>("HeroState").Find("InjuredStatusText").gameObject.SetActive(personal.PeopleState == 1);
        this.Get<Transform>("HeroState").Find("DrunkStatusText").gameObject.SetActive(personal.PeopleDrunk > 0);
        SetStatusButton("DrunkStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoDrunk"));
        this.Get<Transform>("HeroState").Find("OverloadStatusText").gameObject.SetActive(personal.OverloadState == 1);
        this.Get<Transform>("HeroState").Find("OverloadMaxStatusText").gameObject.SetActive(personal.OverloadState == 2);

        // A help popup is bound to each of the eleven badges toggled here, hidden ones included,
        // so the text is ready whenever a badge appears.
        SetStatusButton("FatigueMaxStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoTired"));
        SetStatusButton("FatigueStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoFatigued"));
        SetStatusButton("MoodStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoTense"));
        SetStatusButton("MoodMaxStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoBreakDown"));
        SetStatusButton("HungryStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoHungry"));
        SetStatusButton("ThirstyStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoDehydration"));
        SetStatusButton("InjuredStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoHurt"));
        SetStatusButton("OverloadStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoOverload"));
        SetStatusButton("OverloadMaxStatusText", Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_InfoHeavyOverload"));
    }
    /// <summary>
    /// Binds the stat child named title under MemberInfo/Info/Data to a help dialog showing des; a
    /// null description shows as empty. That child must carry a Button as well as the Text that
    /// UpdateMemberInfo writes.
    /// </summary>
    private void SetParamsButton(string title, string des)
    {
        string DataPath = "MemberInfo/Info/Data";
        Utils.SetListener(MemberInfoParent.Find(DataPath + "/" + title).GetComponent<Button>().onClick,
          () =>
          {
              UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Key_Help", des ?? "", null, "Common_Confirm", () => { }));
          });
    }
    /// <summary>
    /// Binds a badge child of HeroState to the same kind of help dialog.
    /// </summary>
    private void SetStatusButton(string title, string des)
    {
        Utils.SetListener(this.Get<Transform>("HeroState").Find(title).GetComponent<Button>().onClick,
        () =>
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Key_Help", des ?? "", null, "Common_Confirm", () => { }));
        });
    }

    /// <summary>
    /// Shows one equipment slot under Equip/type. When something is equipped, the icon is enabled
    /// and set and the button opens the item's name and description; otherwise the icon is hidden
    /// and the button disabled. isExist must match personal.Equip containing type, or the indexer
    /// throws.
    /// </summary>
    private void UpdateEquip(Transform _transform, Personal personal, string type, bool isExist)
    {
        if (isExist)
        {
            Equip equip = personal.Equip[type];
            _transform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(true);
            _transform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = true;
            _transform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            _transform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    // equip is captured per call, so each slot's button shows its own item.
                    UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_ItemInfo", equip.Name + "\r\n" + equip.Description.Replace(@"\r\n", "\r\n"), null, "Common_Confirm", () => { }));
                });

            //显示装备状态
            _transform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().sprite = GameMgr.Get<IDungeonCityManager>().GetPropertyIconSprite(equip);
        }
        else
        {
            // The previous click handler stays attached in this branch, but a non-interactable
            // button does not invoke it.
            _transform.Find("Equip/" + type + "/EquipImage").GetComponent<Image>().gameObject.SetActive(false);
            _transform.Find("Equip/" + type + "/EquipBtn").GetComponent<Button>().interactable = false;
        }
    }

    #endregion


    //刷新敌方战斗详情
    public void UpdateEnemyInfo()
    {
        // -1 means no enemy is selected. The placeholder then prompts for a target
        // (DungeonBattleUIScript_Atk) when the selected member has an attack mode chosen, and
        // otherwise shows the browse hint.
        if (GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedEnemy == -1)
        {
            EnemyInfoParent.Find("EnemyInfo").gameObject.SetActive(false);
            EnemyInfoParent.Find("NoEnemyHint").gameObject.SetActive(true);
            int myId = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedMember;
            if (myId != -1 && GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().memberDic[myId].currentAttackMode != AttackMode.None)
            {
                EnemyInfoParent.Find("NoEnemyHint/Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_Atk");
            }
            else
            {
                EnemyInfoParent.Find("NoEnemyHint/Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_SeeInfo");
            }
            return;
        }
        EnemyInfoParent.Find("EnemyInfo").gameObject.SetActive(true);
        EnemyInfoParent.Find("NoEnemyHint").gameObject.SetActive(false);
        // Same precondition as the member panel: the selected enemy id must be a key of enemyDic.
        DungeonEnemy enemyTemp = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().enemyDic[GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().currentSeletedEnemy];
        //-----------------  头像  -------------------------

        //敌人头像
        EnemyInfoParent.Find("EnemyInfo/Enemy/EnemyImage").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Dungeon/Enemy/" + enemyTemp.enemyId);
        //敌人名字
        EnemyInfoParent.Find("EnemyInfo/Enemy/EnemyNameBG/EnemyName").GetComponent<Text>().text = enemyTemp.Name;
        {//当前战斗单位的状态数据
            // Attack and defence show the enemy's base values, and movement pairs currentMovement
            // with speedBase. Attack range is displayed one-based, so attackRangeBase 0 shows 1.
            string DataPath = "EnemyInfo/Info/Data";
            //移动力
            EnemyInfoParent.Find(DataPath + "/Movement").GetComponent<Text>().text = $"{enemyTemp.currentMovement}/{enemyTemp.speedBase}";
            //进战伤害
            EnemyInfoParent.Find(DataPath + "/Attack").GetComponent<Text>().text = $"{enemyTemp.attackBase}";
            //防御力
            EnemyInfoParent.Find(DataPath + "/Defend").GetComponent<Text>().text = $"{enemyTemp.defenceBase}";
            //攻击距离
            EnemyInfoParent.Find(DataPath + "/AttackRange").GetComponent<Text>().text = $"{enemyTemp.attackRangeBase + 1}";

        }
        //------------
        //HP
        EnemyInfoParent.Find("EnemyInfo/Info/HP/SliderBase/NumHint").GetComponent<Text>().text = $"{enemyTemp.currentHealth}/{enemyTemp.healthMaxBase}";
        // Same float ratio as the member bar, but here the colour also comes from the ratio: green
        // from 50% up, so 49 of 100 turns red.
        EnemyInfoParent.Find("EnemyInfo/Info/HP/SliderBase/Slider").GetComponent<Slider>().value = (float)enemyTemp.currentHealth / (float)enemyTemp.healthMaxBase;
        // The CanAction marker is shown when the enemy's AI reports that it cannot act.
        EnemyInfoParent.Find("EnemyInfo/Special/Bg/CanAction").gameObject.SetActive(!enemyTemp.ai.canAction);
        EnemyInfoParent.Find("EnemyInfo/Info/HP/SliderBase/Slider").GetComponent<Slider>().fillRect.GetComponent<Image>().color = ((float)enemyTemp.currentHealth / (float)enemyTemp.healthMaxBase) >= 0.5f ? Color.green : Color.red;
        {//当前是否在攻击范围之内
            // Target validity is shown only while the selected member has an attack mode. It asks
            // CheckEnemyInAttackRange with the member's PeopleID and the enemy's uniqueId, and
            // colours the verdict green or red.
            EnemyInfoParent.Find("EnemyInfo/TargetHint").gameObject.SetActive(false);
            if (GameMgr.Get<IDungeonBattleManager>().TryGetCurrentMember(out var member) && member.currentAttackMode != AttackMode.None)
            {

                EnemyInfoParent.Find("EnemyInfo/TargetHint").gameObject.SetActive(true);

                if (GameMgr.Get<IDungeonBattleManager>().CheckEnemyInAttackRange(member.thisPersonal.PeopleID, enemyTemp.uniqueId))
                {
                    EnemyInfoParent.Find("EnemyInfo/TargetHint/TargetHintText").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_LegalObject");
                    EnemyInfoParent.Find("EnemyInfo/TargetHint/TargetHintText").GetComponent<Text>().color = Color.green;
                }
                else
                {
                    EnemyInfoParent.Find("EnemyInfo/TargetHint/TargetHintText").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_IllegalObject");
                    EnemyInfoParent.Find("EnemyInfo/TargetHint/TargetHintText").GetComponent<Text>().color = Color.red;
                }
            }
        }
    }

    //刷新回合信息
    public void UpdateTurnInfo()
    {
        // Turn text and colour read isPlayerTurn directly, and TurnMaskPanel is active whenever it
        // is not the player's turn.
        TurnInfoHint.GetComponent<Text>().text = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn ? Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_FriendlyMove") : Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_EnemyMove");
        TurnInfoHint.GetComponent<Text>().color = GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().isPlayerTurn ? Color.green : Color.red;
        TurnMaskPanel.gameObject.SetActive(!isInPlayerTurn);

        // The hint is sent only when the turn changes from not-player to player. Later refreshes
        // in the same turn find lastUpdateIsPlayerTurn already true.
        if (isInPlayerTurn && !lastUpdateIsPlayerTurn)
        {
            //进行文字提示
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(Singleton<Localization>.Instance.GetText("DungeonBattleUIScript_YourTurn")), true);
        }

        // Stored after the check so that the next call compares against this refresh.
        lastUpdateIsPlayerTurn = isInPlayerTurn;
    }

    #endregion

    #endregion

    #region 通用方法
    Transform GetPosTransformByIndex(int areaIndex, int areaPos, bool isFriendly)
    {
        // Slot path under BattleFieldPivot: the area child is named by its index, then
        // UnitArea/FriendlyUnits/FriPos plus the slot, or UnitArea/EnemyUnits/EnePos plus the
        // slot. For example, (2, 0, false) finds 2/UnitArea/EnemyUnits/EnePos0. If the area child
        // is missing, the first Find returns null and the chained Find throws
        // NullReferenceException.
        string FriOrEne = isFriendly ? "FriendlyUnits/FriPos" : "EnemyUnits/EnePos";
        return BattleFieldParent.Find(string.Format("{0}", areaIndex)).Find(string.Format("UnitArea/{0}{1}", FriOrEne, areaPos));
    }

    #region 区域部分
    Transform GetArea(int areaIndex)
    {
        // Areas are children of BattleFieldPivot named "0", "1" and so on.
        return BattleFieldParent.Find(string.Format("{0}", areaIndex));
    }
    List<Transform> GetAllArea()
    {
        List<Transform> allarea = new List<Transform>();
        // The count is fixed at ten, independent of the size of FriendlyPosArray or EnemyPosArray;
        // a missing area child leaves a null entry in the list.
        for (int i = 0; i < 10; i++)
        {
            allarea.Add(GetArea(i));
        }
        return allarea;
    }
    #endregion
    #endregion

    #region 按键回调方法
    private void SwitchToEnemyTurn()
    {
        // The turn flag is switched before the coroutine starts, so isPlayerTurn reads false while
        // enemy actions run. The coroutine runs on this UI's MonoBehaviour, so Unity stops it if
        // this object is destroyed or deactivated.
        GameMgr.Get<IDungeonBattleManager>().SwitchTurn(false);
        StartCoroutine(GameMgr.Get<IDungeonBattleManager>().ExecuteEnemyActions());
    }
    private void RetreatBtn()
    {
        // The retreat result is not checked; the refresh broadcast goes out either way.
        GameMgr.Get<IDungeonBattleManager>().TryBattleRetreat();
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
    }
    private void ChangeSpeed()
    {
        // Cycles 1 → 2 → 4 → 1, and a stored value outside these three is left as it is. The
        // broadcast refresh updates the label in UpdateButton.
        if (DungeonBattleSpeed==1)
        {
            DungeonBattleSpeed = 2;
        }
        else if (DungeonBattleSpeed == 2)
        {
            DungeonBattleSpeed = 4;
        }
        else if (DungeonBattleSpeed == 4)
        {
            DungeonBattleSpeed = 1;
        }
        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateBattleUI, this, null);
    }
    /// <summary>
    /// 绑定按键方法
    /// </summary>
    protected virtual void RgstBtn()
    {
        // Next ends the player turn in the same way a surprise start does. Debug_1 to Debug_3 end
        // the battle directly through the manager as a win, a retreat and a loss respectively.
        Utils.SetListener(Get<Button>("BattleBtnNext").onClick, SwitchToEnemyTurn);
        Utils.SetListener(Get<Button>("BattleBtnRetreat").onClick, RetreatBtn);
        Utils.SetListener(Get<Button>("ButtonSpeed").onClick, ChangeSpeed);
        Get<Button>("Debug_1").onClick.RemoveAllListeners();
        Get<Button>("Debug_1").onClick.AddListener(Debug_1);
        Get<Button>("Debug_2").onClick.RemoveAllListeners();
        Get<Button>("Debug_2").onClick.AddListener(Debug_2);
        Get<Button>("Debug_3").onClick.RemoveAllListeners();
        Get<Button>("Debug_3").onClick.AddListener(Debug_3);
    }
    #endregion

    #region 小按钮和解释相关
    private void UpdateButton()
    {
        // Next and the three debug buttons are clickable only in the player's turn; retreat also
        // needs CanBattleRetreat to agree.
        Get<Button>("BattleBtnNext").interactable = isInPlayerTurn;
        Get<Button>("BattleBtnRetreat").interactable = canRetreat;
        // The label shows the multiplier, for example "X2" after one press from the default.
        Get<Transform>("ButtonSpeed").Find("Text").GetComponent<Text>().text = string.Format("X{0}",DungeonBattleSpeed);
        Get<Button>("Debug_1").interactable = isInPlayerTurn;
        Get<Button>("Debug_2").interactable = isInPlayerTurn;
        Get<Button>("Debug_3").interactable = isInPlayerTurn;
    }

    #endregion

    #region 调试
    private void Debug_1()
    {
        // Ends the battle as a win without any fighting; wired to the Debug_1 button.
        GameMgr.Get<IDungeonBattleManager>().BattleWin();
    }
    private void Debug_2()
    {
        // Ends the battle as a retreat through BattleRetreat, bypassing the TryBattleRetreat check
        // used by the retreat button.
        GameMgr.Get<IDungeonBattleManager>().BattleRetreat();
    }
    private void Debug_3()
    {
        // Ends the battle as a loss; wired to the Debug_3 button.
        GameMgr.Get<IDungeonBattleManager>().BattleLose();
    }

    #endregion

}
