/*
 * Holds the player's item counts by item id. SyncItemData replaces the whole map from a list.
 * AddItem, ReplaceItem and RemoveItem change single entries and fire ItemChangedEventArgs with the
 * id and counts, while the query methods read counts. Two methods check CardData, reading the
 * first use_effect count of an item's config as a card id, to split card fragments into those
 * whose card is owned and those whose card is not.
 */
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using DalveTec.Card;
using Config;
using DalveTec.Events;

namespace DalveTec.Data
{
    public class ItemData : BaseData
    {
        public const int DUNGEON_COUNT = 10011;
        public const int DUNGEON_VIT = 10010;
        public const int GOLD_ITEM_ID = 10001;
        public const int DIAMOND_ITEM_ID = 10002;
        public const int PLAYER_EXP_ITEM_ID = 10003;
        public const int CARD_EXP_ITEM_ID = 10004;
        public const int VIT_ITEM_ID = 10005;
        public delegate void OnItemChangedEventHandler(int itemID, int deltaCount, int currCount);
        Dictionary<int, ItemInfo> m_items;

        public ItemData()
        {
            m_items = new Dictionary<int, ItemInfo>();
        }

        public override void Clear()
        {
            m_items.Clear();
        }

        internal void SyncItemData(List<ItemInfo> itemData)
        {
            if (itemData == null)
            {
                return;
            }
            //重载服务器背包信息，确定与服务器一致
            m_items.Clear();
            for (int i = 0; i < itemData.Count; i++)
            {
                var item = itemData[i];
                m_items.Add(item.id, item);
            }
        }

        /// <summary>
        /// count is a delta, not a total, because it goes through AddItem.
        /// </summary>
        public void UpdataItemCount(int itemId, int count)
        {
            ItemInfo info = new ItemInfo()
            {
                id = itemId,
                count = count
            };

            AddItem(info);
        }

        public void AddItem(ItemInfo itemInfo)
        {
            if (itemInfo == null)
            {
                return;
            }
            ItemInfo item;
            if (m_items.TryGetValue(itemInfo.id, out item))
            {
                // An existing entry is updated in place, and a negative count is added as it is.
                item.count += itemInfo.count;
            }
            else
            {
                // A new entry is a copy, so the caller's ItemInfo is not stored.
                item = new ItemInfo()
                {
                    id = itemInfo.id,
                    count = itemInfo.count
                };
                m_items.Add(item.id, item);
            }

            Debug.Log("itemId" + item.id + "itemCount" + item.count);
            // The event carries the id, the amount added and the resulting total; for example, 5
            // owned plus 3 gives 3 and 8.
            GameEntry.Event.Fire(ItemChangedEventArgs.EventID, new ItemChangedEventArgs(itemInfo.id, itemInfo.count, item.count));
        }

        public void ReplaceItem(ItemInfo itemInfo)
        {
            if (itemInfo == null)
            {
                return;
            }
            int oldCount = 0;
            if (m_items.ContainsKey(itemInfo.id))
            {
                oldCount = m_items[itemInfo.id].count;
                // The caller's object itself is stored; the event carries the previous count (0
                // for a new id) and the new count.
                m_items[itemInfo.id] = itemInfo;
            }
            else
            {
                m_items.Add(itemInfo.id, itemInfo);
            }
            GameEntry.Event.Fire(ItemChangedEventArgs.EventID, new ItemChangedEventArgs(itemInfo.id, oldCount, itemInfo.count));
        }

        /// <summary>
        /// Returns false and changes nothing when the item is missing or short; otherwise, for
        /// example, 5 owned minus 3 leaves 2 and fires -3 and 2.
        /// </summary>
        public bool RemoveItem(int id, int count)
        {
            ItemInfo item;
            m_items.TryGetValue(id, out item);
            if (item == null)
            {
                Debug.LogWarning(string.Format("移除item失败,找不到item,id:{0}", id));
                return false;
            }
            if (item.count < count)
            {
                Debug.LogWarning(string.Format("移除item失败,item数量不足,id:{0}", id));
                return false;
            }
            item.count -= count;
            GameEntry.Event.Fire(ItemChangedEventArgs.EventID, new ItemChangedEventArgs(id, -count, item.count));
            return true;
        }

        public bool CheckItemCountById(int id, int count)
        {
            ItemInfo info;
            m_items.TryGetValue(id, out info);
            if (info != null)
            {
                // An item absent from the map counts as not enough, even for a count of 0 or less.
                return info.count >= count;
            }
            return false;
        }

        /// <summary>
        /// 通过Id查询道具信息
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        internal ItemInfo FindItemInfoById(int itemId)
        {
            ItemInfo item;
            m_items.TryGetValue(itemId, out item);
            return item;
        }

        internal List<ItemInfo> FindItemInfosByType(ItemConfig_Type type)
        {
            List<ItemInfo> infos = new List<ItemInfo>();
            CardData cardData = GameEntry.Data.GetData<CardData>();
            foreach (var item in m_items.Values)
            {
                var config = ItemConfig.FindConfigByid(item.id);
                if (config == null)
                {
                    continue;
                }
                // Keeps items of the given type with a positive count whose card, the id in
                // use_effect[0].count, is not owned.
                if (config.type == type && item.count > 0 && cardData.FindCardInfoById(config.use_effect[0].count)==null)//过滤分解掉的卡牌碎片
                {
                    infos.Add(item);
                }
            }
            return infos;
        }

        internal void RequestResolveItem(ItemConfig_Type type)
        {
            List<int> itemIds = new List<int>();
            CardData cardData = GameEntry.Data.GetData<CardData>();
            foreach (var item in m_items.Values)
            {
                var config = ItemConfig.FindConfigByid(item.id);
                // This is the reverse filter: only fragments whose card is owned are sent for
                // resolving, and no request goes out when none qualify.
                if (config.type == type && item.count > 0 && cardData.FindCardInfoById(config.use_effect[0].count) != null)//过滤背包中没有的卡牌碎片
                {
                    itemIds.Add(item.id);
                }
            }
            if (itemIds.Count > 0)
            {
                ResolvePieceRequest request = new ResolvePieceRequest()
                {
                    cardIds = new List<int>(),
                    itemIds = itemIds
                };
                GameEntry.Net.Send(request);
            }
        }

        internal int GetItemCount(int id)
        {
            ItemInfo info;
            if (!m_items.TryGetValue(id, out info))
            {
                return 0;
            }
            return info.count;
        }
    }
}
