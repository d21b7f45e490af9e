/*
 * Loads all event templates at construction. The built-in JSON array from Resources comes first,
 * then any Events/EventTemplates.json under each folder that XluaManager.GetModFolders returns,
 * appended in that order. The templates are then indexed by TemplateId. Lookups by id and
 * selection index use that index, while GetAllEventTemplate and ReleaseFuncs walk the full list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace EventLogicSystem
{
    /// <summary>
    /// 事件模板库：从Resources/Events/EventTemplates读取所有事件模板（JSON数组），再读取各启用的Mod文件夹中的Events/EventTemplates.json
    /// </summary>
    public class EventCreator
    {
        public const string TemplatePath = "Events/EventTemplates";

        private readonly List<ConditionEventTemplate> _templates;
        private readonly Dictionary<int, ConditionEventTemplate> _byId = new Dictionary<int, ConditionEventTemplate>();

        public EventCreator()
        {
            TextAsset asset = Resources.Load<TextAsset>(TemplatePath);
            if (asset == null)
            {
                Debug.LogWarning("[EventCreator] 没有事件模板文件 " + TemplatePath);
                _templates = new List<ConditionEventTemplate>();
            }
            else
            {
                // A JSON null deserialises to null, which is replaced by an empty list.
                _templates = JsonConvert.DeserializeObject<List<ConditionEventTemplate>>(asset.text) ?? new List<ConditionEventTemplate>();
            }
            foreach (string dir in XluaManager.GetModFolders())
            {
                // Resources.Load takes the path without an extension, while the mod file path adds
                // ".json" to the same relative path.
                string file = Path.Combine(dir, TemplatePath + ".json");
                if (File.Exists(file))
                {
                    _templates.AddRange(JsonConvert.DeserializeObject<List<ConditionEventTemplate>>(File.ReadAllText(file)) ?? new List<ConditionEventTemplate>());
                }
            }
            foreach (ConditionEventTemplate template in _templates)
            {
                // On a duplicate id, the first template loaded keeps the id, so built-in templates
                // win over mod ones. The later template stays in the full list but cannot be found
                // by id.
                if (_byId.ContainsKey(template.TemplateId))
                {
                    Debug.LogError("[EventCreator] 事件模板ID重复 " + template.TemplateId);
                    continue;
                }
                _byId[template.TemplateId] = template;
            }
        }

        /// <summary>
        /// 所有事件模板
        /// </summary>
        public List<ConditionEventTemplate> GetAllEventTemplate()
        {
            // Returns the internal list itself, so callers' changes affect the library.
            return _templates;
        }

        public bool TryGetTemplate(int templateId, out ConditionEventTemplate template)
        {
            return _byId.TryGetValue(templateId, out template);
        }

        /// <summary>
        /// 取事件某选项的名字
        /// </summary>
        public bool TryGetSelectionName(int templateId, int index, out string name)
        {
            name = string.Empty;
            // Fails for an unknown id or for an index outside 0 to Selections.Count - 1; a null
            // selection name is returned as empty.
            if (!_byId.TryGetValue(templateId, out ConditionEventTemplate template) || index < 0 || index >= template.Selections.Count)
            {
                return false;
            }
            name = template.Selections[index].Name ?? string.Empty;
            return true;
        }

        /// <summary>
        /// 释放模板中缓存的功能实例（正在使用的模板除外），下次使用时重新创建
        /// </summary>
        public int ReleaseFuncs(ICollection<int> inUse)
        {
            int count = 0;
            // inUse must not be null. The count is the number of function items released, not the
            // number of templates.
            foreach (ConditionEventTemplate template in _templates.Where(t => !inUse.Contains(t.TemplateId)))
            {
                foreach (EventFuncItem item in template.AllFuncs())
                {
                    item.Release();
                    count++;
                }
            }
            return count;
        }
    }
}
