/*
 * Turns server responses for cards, dungeons, GM commands, levels, roles and social actions into
 * updates of the local game data, then fires a typed CommonEventArgs event so UI listeners can
 * react. Each handler is bound to a server URL through its MessageHandler attribute and reads the
 * payload as a ResponseMessage wrapper that carries the framework errno and errmsg alongside the
 * typed data. Most handlers check for errors first, log a warning and return, so on failure
 * neither the data stores nor listeners are touched. On success they mutate the shared stores
 * reached through GameEntry.Data before firing their event, so listeners read updated state;
 * StarRewardHandler is the exception and fires first. Several handlers also send follow-up sync
 * requests through GameEntry.Net.
 */
using System.Collections.Generic;
using GameFramework.Net;
using GarviRio;
using UnityEngine;
using DalveTec.Card;
using DalveTec.Data;
using DalveTec.Dungeon;
using DalveTec.Events;
using DalveTec.GM;
using DalveTec.Level;
using DalveTec.Role;
using DalveTec.Social;
using DalveTec.Task;
using DalveTec.User;
using DalveTec.UI.Common.Public;
using DalveTec.Language;

namespace DalveTec.Card
{
    /// <summary>
    /// Handles the card level-up reply by refreshing the card in CardData and requerying daily task
    /// status.
    /// </summary>
    [MessageHandler(URL = "Card/levellup")]
    public class LevellupHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<LevellupResponse>>();
            var frameEvent = GameEntry.Event;

            // CommonEventArgs packs the framework errno and errmsg with the typed data, so
            // listeners can tell a transport-level error from a server-side err object.
            var args = new CommonEventArgs<LevellupResponse>(msg.errno, msg.errmsg, msg.data);
            // On error, only a warning combining the server err code with the framework errno is
            // logged and the handler returns early, so CardData is left as it was and no event
            // reaches listeners.
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }
            
            // The card record and the items echoed back from the request are both passed in, and
            // the update happens before the event fires so listeners reading CardData see the new
            // level.
            GameEntry.Data.GetData<CardData>().UpdateCardInfo(msg.data.card, msg.data.request.items);
            
            // The daily task status query is sent after the local update; its reply is processed
            // by its own handler, not here.
            GameEntry.Net.Send(new QueryDailyTaskStatusRequest());
            
            frameEvent.Fire(CommonEventArgs<LevellupResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Handles the reply to resolving a card piece into items, showing a tip and adding the
    /// resulting item.
    /// </summary>
    [MessageHandler(URL = "Card/resolvePiece")]
    public class ResolvePieceHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<ResolvePieceResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<ResolvePieceResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            // The tip appears only when the reply names an item; the item config's name is itself
            // a language key, so it is localized before being inserted, together with the count,
            // into the localized message.
            if (args.data.itemInfo != null)
            {
                Config.ItemConfig.Record item = Config.ItemConfig.FindConfigByid(args.data.itemInfo.id);
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("Redundant_Menory_Fragment", true, args.data.itemInfo.count, LanguageManager.GetLanguage(item.name)));
            }
            
            // The returned item is added to ItemData whether or not the tip was shown.
            GameEntry.Data.GetData<ItemData>().AddItem(args.data.itemInfo);
            
            frameEvent.Fire(CommonEventArgs<ResolvePieceResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Handles the reply to claiming a card star reward.
    /// </summary>
    [MessageHandler(URL = "Card/starReward")]
    public class StarRewardHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<StarRewardResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<StarRewardResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            // The event fires before UpdateCardStarRewardInfo runs, so listeners see the star
            // reward info as it was before this claim; moving this line changes what they read.
            frameEvent.Fire(CommonEventArgs<StarRewardResponse>.EventId, args);
            
            // The card id and star level come from the request echoed in the reply, not from
            // separate response fields.
            GameEntry.Data.GetData<CardData>().UpdateCardStarRewardInfo(msg.data.request.id, msg.data.request.star);
        }
    }
    
    /// <summary>
    /// Handles the card star-up reply.
    /// </summary>
    [MessageHandler(URL = "Card/starup")]
    public class StarupHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<StarupResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<StarupResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }
            
            // Star is set from the request echo, then a social sync of every SocialType is
            // requested before the event fires.
            GameEntry.Data.GetData<CardData>().UpdateCardStar(msg.data.request.id, msg.data.request.star);

            GameEntry.Net.Send(new DalveTec.Social.SyncRequest() {socialType = SocialType.All});
            
            frameEvent.Fire(CommonEventArgs<StarupResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Forwards the draw-role sync reply to listeners without touching local data.
    /// </summary>
    [MessageHandler(URL = "Card/syncDrawRole")]
    public class SyncDrawRoleHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<SyncDrawRoleResponse>>();
            var frameEvent = GameEntry.Event;

            // No error check happens here, so the event fires even on failure and listeners must
            // inspect errno themselves.
            var args = new CommonEventArgs<SyncDrawRoleResponse>(msg.errno, msg.errmsg, msg.data);

            frameEvent.Fire(CommonEventArgs<SyncDrawRoleResponse>.EventId, args);
        }
    }
}

namespace DalveTec.Dungeon
{
    /// <summary>
    /// Handles claiming a dungeon level's first-clear reward: marks it claimed and applies each
    /// reward to the matching data store.
    /// </summary>
    [MessageHandler(URL = "Dungeon/ReceiveFirstReward")]
    public class ReceiveFirstRewardHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<ReceiveFirstRewardResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<ReceiveFirstRewardResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }
            // GetDungeonLevel may return null for an unknown id; the rewards are still applied and
            // both events still fire.
            LevelInfo dungeonLevelinfo = GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(msg.data.request.id);

            if (dungeonLevelinfo != null)
            {
                dungeonLevelinfo.firstRewardState = RewardState.finish;
            }
            // Rewards are routed by their integer type; a type not listed in the switch, and the
            // 角色头像 case, change no local data.
            for (int i = 0; i < args.data.rewards.Count; i++)
            {
                RewardInfo rewardInfo = args.data.rewards[i];
                // The RewardConfig record is used only by the 角色卡 branch, to supply the card's
                // visibility flag.
                Config.RewardConfig.Record record = Config.RewardConfig.FindConfigByid(rewardInfo.id);
                switch (rewardInfo.type)
                {
                    case (int)RewardType.道具:
                        GameEntry.Data.GetData<ItemData>().UpdataItemCount(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.角色卡:
                        // Unlike the other reward loops in these handlers, which pass true,
                        // visibility here comes from the reward config's visiable field.
                        GameEntry.Data.GetData<CardData>().AddCard(rewardInfo.id, record.visiable);
                        break;
                    case (int)RewardType.角色头像:
                        break;
                    case (int)RewardType.角色好感度:
                        GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.折扇:
                        GameEntry.Data.GetData<UserData>().AddPlayerExp(rewardInfo.count);
                        break;
                }
            }
            
            // The red point refresh fires before the response event, so red markers are recomputed
            // before response listeners run.
            GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
            frameEvent.Fire(CommonEventArgs<ReceiveFirstRewardResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Handles a finished dungeon run: records history, applies final rewards, adds card experience
    /// and requests follow-up syncs.
    /// </summary>
    [MessageHandler(URL = "Dungeon/result")]
    public class ResultHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<ResultResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<ResultResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }

            // History is updated from the whole response before rewards are applied.
            GameEntry.Data.GetData<DungeonData>().UpdateDungeonHistroy(args.data);

            // Copying into a new list lets a null finalReward act as an empty list, so the loop
            // below simply runs zero times.
            List<RewardInfo> rewadrds = new List<RewardInfo>();
            if (args.data.finalReward != null)
            {
                rewadrds.AddRange(args.data.finalReward);
            }
            
            for (int i = 0; i < rewadrds.Count; i++)
            {
                RewardInfo rewardInfo = rewadrds[i];
                switch (rewardInfo.type)
                {
                    case (int)RewardType.道具:
                        GameEntry.Data.GetData<ItemData>().UpdataItemCount(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.角色卡:
                        // Cards granted by a dungeon result are always added as visible.
                        GameEntry.Data.GetData<CardData>().AddCard(rewardInfo.id, true);
                        break;
                    case (int)RewardType.角色头像:
                        break;
                    case (int)RewardType.角色好感度:
                        GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.折扇:
                        GameEntry.Data.GetData<UserData>().AddPlayerExp(rewardInfo.count);
                        break;
                }
            }

            // Sync and Sync_simple requests are sent before card experience is applied locally,
            // then the daily task query follows; the replies come through their own handlers.
            GameEntry.Net.Send(new SyncRequest());
            GameEntry.Net.Send(new Sync_simpleRequest());
            // cardExpAddition from the response is applied to CardData.
            GameEntry.Data.GetData<CardData>().AddCardExp(args.data.cardExpAddition);
            GameEntry.Net.Send(new QueryDailyTaskStatusRequest());
            frameEvent.Fire(CommonEventArgs<ResultResponse>.EventId, args);
        }
    }
    
    [MessageHandler(URL = "Dungeon/start")]
    public class StartHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<StartResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<StartResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }

            frameEvent.Fire(CommonEventArgs<StartResponse>.EventId, args);
        }
    }
    
    [MessageHandler(URL = "Dungeon/sync")]
    public class SyncHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<SyncResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<SyncResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            GameEntry.Data.GetData<DungeonData>().SyncDungeonData(args.data.list);
            GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
            frameEvent.Fire(CommonEventArgs<SyncResponse>.EventId, args);
        }
    }
}

namespace DalveTec.GM
{
    /// <summary>
    /// Forwards a GM command reply to listeners as is.
    /// </summary>
    [MessageHandler(URL = "GM/cmd")]
    public class CmdHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<CmdResponse>>();
            var frameEvent = GameEntry.Event;

            // There is no error check, so listeners receive failures too and must check errno.
            var args = new CommonEventArgs<CmdResponse>(msg.errno, msg.errmsg, msg.data);

            frameEvent.Fire(CommonEventArgs<CmdResponse>.EventId, args);
        }
    }
}

namespace DalveTec.Level
{
    /// <summary>
    /// Handles a finished story level: records history, merges story and per-star rewards, applies
    /// them and triggers follow-up syncs.
    /// </summary>
    [MessageHandler(URL = "Level/result")]
    public class ResultHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<ResultResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<ResultResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                // This log adds the server error message to the code, unlike most other handlers.
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }

            GameEntry.Data.GetData<LevelData>().UpdateLevelHistroy(args.data);
            // Set when any reward is a card or an avatar, which decides below whether a full
            // social sync is needed.
            bool rewardRelateToSocal = false;

            // Example: two story rewards plus finalReward groups holding one and three rewards
            // give a flat list of six, applied in that order.
            List<RewardInfo> rewadrds = new List<RewardInfo>();
            if (args.data.storyReward != null)
            {
                rewadrds.AddRange(args.data.storyReward);
            }
            if (args.data.finalReward != null)
            {
                // finalReward is a list of LevelStarReward groups, each holding its own rewards,
                // so it is flattened entry by entry.
                for (int i = 0; i < args.data.finalReward.Count; i++)
                {
                    LevelStarReward rewardList = args.data.finalReward[i];

                    for (int j = 0; j < rewardList.rewards.Count; j++)
                    {
                        rewadrds.Add(rewardList.rewards[j]);
                    }
                }
            }

            for (int i = 0; i < rewadrds.Count; i++)
            {
                RewardInfo rewardInfo = rewadrds[i];
                switch (rewardInfo.type)
                {
                    case (int)RewardType.道具:
                        GameEntry.Data.GetData<ItemData>().UpdataItemCount(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.角色卡:
                        GameEntry.Data.GetData<CardData>().AddCard(rewardInfo.id, true);
                        rewardRelateToSocal = true;
                        break;
                    // An avatar grant changes no local store but still sets the flag so the social
                    // sync below picks it up.
                    case (int)RewardType.角色头像:
                        rewardRelateToSocal = true;
                        break;
                    case (int)RewardType.角色好感度:
                        GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.折扇:
                        GameEntry.Data.GetData<UserData>().AddPlayerExp(rewardInfo.count);
                        break;
                }
            }
            // Card experience is applied after all rewards and before the sync requests go out.
            GameEntry.Data.GetData<CardData>().AddCardExp(args.data.cardExpAddition);
            
            // Only card or avatar rewards trigger the all-types social sync; other reward types
            // skip it.
            if (rewardRelateToSocal)
            {
                GameEntry.Net.Send(new DalveTec.Social.SyncRequest() {socialType = SocialType.All});
                Debug.Log("全部刷新话题");
            }
            
            // Sync_simple and the daily task query are sent on every successful result, regardless
            // of reward types.
            GameEntry.Net.Send(new Sync_simpleRequest());
            
            GameEntry.Net.Send(new QueryDailyTaskStatusRequest());
            
            frameEvent.Fire(CommonEventArgs<ResultResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Forwards a successful level start reply to listeners; no local data changes.
    /// </summary>
    [MessageHandler(URL = "Level/start")]
    public class StartHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<StartResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<StartResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno + "错误说明:" + args.data.err?.msg);
                return;
            }

            frameEvent.Fire(CommonEventArgs<StartResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Replaces level progress from the server list.
    /// </summary>
    [MessageHandler(URL = "Level/sync")]
    public class SyncHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<SyncResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<SyncResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            // Unlike the dungeon sync, no red point refresh is fired here.
            GameEntry.Data.GetData<LevelData>().SyncLevelData(args.data.list);

            frameEvent.Fire(CommonEventArgs<SyncResponse>.EventId, args);
        }
    }
}

namespace DalveTec.Role
{
    /// <summary>
    /// Handles opening a place in a role's personal file: spends file stars and records the opened
    /// place.
    /// </summary>
    [MessageHandler(URL = "Role/openFile")]
    public class OpenFileHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<OpenFileResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<OpenFileResponse>(msg.errno, msg.errmsg, msg.data);
            // Instead of HasError, a nonzero framework errno or any server err object counts as
            // failure.
            if (args.errno != 0 || args.data.err != null)
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno + "错误说明:" + args.data.err?.msg);
                return;
            }

            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            // Role id, file id and place index all come from the request echoed in the reply.
            RoleInfo roleInfo = roleData.FindRoleInfoByRoleId(msg.data.request.roleId);

            if (roleInfo != null)
            {
                Config.PersonalFileConfig.Record personalFileConfigByid = Config.PersonalFileConfig.FindConfigByid(msg.data.request.roleFileId);
                Config.PersonalFileConfig_Place place = personalFileConfigByid.GetPlaceByPlaceId(msg.data.request.filePlaceIndex);
                // The place's star cost is subtracted locally; for example fileStar 10 and a place
                // costing 3 leaves 7.
                roleInfo.fileStar -= place.star;

                // The opened place is added to the matching file entry, or a new entry with just
                // this place is created when the role has none for that file id.
                RoleFileInfo fileInfo = roleInfo.fileData.Find((RoleFileInfo a) => { return a.id == msg.data.request.roleFileId; });
                if (fileInfo != null)
                {
                    fileInfo.openedPlaceArr.Add(msg.data.request.filePlaceIndex);
                }
                else
                {
                    RoleFileInfo newfileInfo = new RoleFileInfo();
                    newfileInfo.id = msg.data.request.roleFileId;
                    newfileInfo.openedPlaceArr = new List<int>();
                    newfileInfo.openedPlaceArr.Add(msg.data.request.filePlaceIndex);
                    
                    roleInfo.fileData.Add(newfileInfo);
                }
            }

            // Both events fire even when the role is not found locally.
            GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
            frameEvent.Fire(CommonEventArgs<OpenFileResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Replaces all role data with the server copy.
    /// </summary>
    [MessageHandler(URL = "Role/sync")]
    public class SyncHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<SyncResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<SyncResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            // InitData receives the whole role payload from the reply.
            roleData.InitData(args.data.data);
            frameEvent.Fire(CommonEventArgs<SyncResponse>.EventId, args);
        }
    }
}

namespace DalveTec.Social
{
    /// <summary>
    /// Handles finishing a card's pre-event, marking it unlocked on the local card.
    /// </summary>
    [MessageHandler(URL = "Social/finishCardPreEvent")]
    public class FinishCardPreEventHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<FinishCardPreEventResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<FinishCardPreEventResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                // Here the data object is also null-checked, so a failure reply without data still
                // logs instead of throwing.
                Debug.LogWarning(URL + "错误码:" + args.data?.err?.errno + "框架错误码:" + args.errno);
                return;
            }

            CardData cardData = GameEntry.Data.GetData<CardData>();
            CardInfo cardInfo = cardData.FindCardInfoById(args.data.request.cardId);
            // A card missing locally is skipped, but the red point refresh and response event
            // still fire.
            if (cardInfo != null)
            {
                cardInfo.preEventUnlock = GameBoolenState.active;
            }
            GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
            frameEvent.Fire(CommonEventArgs<FinishCardPreEventResponse>.EventId, args);
        }
    }
    
    /// <summary>
    /// Handles finishing a date stage by applying its rewards.
    /// </summary>
    [MessageHandler(URL = "Social/finishDateStage")]
    public class FinishDateStageHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var msg = response.GetData<ResponseMessage<FinishDateStageResponse>>();
            var frameEvent = GameEntry.Event;

            var args = new CommonEventArgs<FinishDateStageResponse>(msg.errno, msg.errmsg, msg.data);
            if (args.HasError())
            {
                Debug.LogWarning(URL + "错误码:" + args.data.err?.msg + "框架错误码:" + args.errno);
                return;
            }

            // Rewards follow the same type routing as the other handlers; the 角色头像 case and
            // unlisted types change nothing, and cards are added as visible.
            for (int i = 0; i < args.data.rewards.Count; i++)
            {
                RewardInfo rewardInfo = args.data.rewards[i];
                switch (rewardInfo.type)
                {
                    case (int)RewardType.道具:
                        GameEntry.Data.GetData<ItemData>().UpdataItemCount(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.角色卡:
                        GameEntry.Data.GetData<CardData>().AddCard(rewardInfo.id, true);
                        break;
                    case (int)RewardType.角色头像:
                        break;
                    case (int)RewardType.角色好感度:
                        GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(rewardInfo.id, rewardInfo.count);
                        break;
                    case (int)RewardType.折扇:
                        GameEntry.Data.GetData<UserData>().AddPlayerExp(rewardInfo.count);
                        break;
                }
            }
            
            // Only the response event fires here, with no red point refresh or follow-up sync.
            frameEvent.Fire(CommonEventArgs<FinishDateStageResponse>.EventId, args);
        }
    }
}
