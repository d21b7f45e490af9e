/*
 * Holds a city's search settings (an area type and a material grade) and builds the rich-text
 * description shown for it. The description puts the grade on its own line, then lists the names
 * of goods the area type can yield, joined by the localized comma.
 */
using App.Common;
using App.Router.Command;
using App.Router.Ocean;
using App.World.AI;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


    [System.Serializable]
    [EditorName("搜索")]
    public class SearchPoint : CityModule
    {
        [EditorName("搜索地区类型")]
        public int AreaType;

       
        [EditorName("物资等级")]
        public int MaterialGrade;

        public SearchPoint(int areaType, int materialGrade)
        {
            this.AreaType = areaType;
            this.MaterialGrade = materialGrade;
            
        }

        public SearchPoint()
        {
        }

        public override string GetDescription()
        {
            StringBuilder description = new StringBuilder();
            description.Append(string.Format("\n<color=#C1C1C1><size=25>{0}{1}</size>\n\n", Localization.Instance.GetText("TCity_LeftMaterialLv"), MaterialGrade));
            description.Append( "<size=20>");
            List<string> goodsNameList = new List<string>();
            // Walks every column key of the AreaType table. A goods id is listed only when this
            // area type's cell for it is not "0_0" and the key parses as an integer, so
            // non-numeric columns are skipped.
            foreach (string goodsId in MonoSingleton<Data>.Instance.TableAgent.CollectKey2("AreaType"))
            {
                int result;
                if (!MonoSingleton<Data>.Instance.TableAgent.GetString("AreaType", this.AreaType.ToString(), goodsId).Equals("0_0") && int.TryParse(goodsId, out result))
                {
                    goodsNameList.Add(GameMgr.Get<IItemManager>().GetGoodsFromCsv(result).Name);
                }
            }
            for (int i = 0; i < goodsNameList.Count; i++)
            {
                description.Append(goodsNameList[i]);
                // The comma goes after every name except the last, so three names get two commas.
                if (i < goodsNameList.Count - 1)
                {
                    description.Append(Localization.Instance.GetText("Common_Comma"));
                }
            }
            description.Append("\n</size></color>");
            return description.ToString();
        }

    }
