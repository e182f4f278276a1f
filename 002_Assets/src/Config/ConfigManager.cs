/*
 * Loads the game's JSON data tables at startup. It asks the resource manager for one TextAsset per
 * table under a given directory and hands each asset's text to that table's static Load method.
 * All requests are issued at once inside one coroutine, and each success delegate bumps a shared
 * counter after its table has parsed. The coroutine then yields frame by frame until the counter
 * reaches the number of requests, so a caller waiting on it can use these tables' lookups once it
 * ends. Nothing here orders one table's parse before another's.
 */
namespace Config
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using System.Collections;
    using UnityEngine;
    using GarviRio;
    using GameFramework.Resource;

    /// <summary>
    /// Holds only the static loader and keeps no state between calls.
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Must be run as a Unity coroutine, for example through StartCoroutine. Calling it as a
        /// plain method returns the enumerator without issuing any request, because an iterator
        /// body only starts on the first MoveNext. dir is joined with a slash to each file name, so
        /// dir "Config" asks for "Config/AnimationConfig.json", and a dir ending in a slash gives a
        /// double slash in every asset name.
        /// </summary>
        public static IEnumerator LoadAllConfigs(string dir)
        {
            // Shared by the coroutine and all 44 delegates below. The compiler lifts this local
            // into a closure object, so increments made in the callbacks are seen by the loop at
            // the end. It is a plain int with no locking, which relies on the callbacks running on
            // the thread that steps the coroutine.
            int curr = 0;

            // Each request passes only a success delegate shaped to the resource manager's
            // callback. Only asset is used here; assetName, duration and ud are ignored.
            GameEntry.Resource.LoadAsset(string.Format("{0}/AnimationConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                // The request names typeof(TextAsset), and this cast depends on that. The asset's
                // text is the whole JSON file that goes to the table.
                TextAsset textAsset = asset as TextAsset;
                // Parsing happens inside the callback, so the table is filled in whatever frame
                // the resource manager reports this load, not in the order the requests are
                // written.
                AnimationConfig.Load(textAsset.text);
                // Counted only after Load returns, so a table whose parse throws is never counted
                // and the loop at the end keeps waiting.
                curr ++;
            }));
            // The remaining requests repeat the same three steps for one table each. A new table
            // needs its own request here and a matching change to the total checked at the end.
            GameEntry.Resource.LoadAsset(string.Format("{0}/AttributeConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                AttributeConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/AttrBonusConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                AttrBonusConfig.Load(textAsset.text);
                curr ++;
            }));
            // CardConfig, CardAttrConfig and CardGrowUpConfig get separate requests and callbacks,
            // and none waits for another. A Load method that reads another of these tables cannot
            // count on it being filled yet.
            GameEntry.Resource.LoadAsset(string.Format("{0}/CardConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                CardConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/CardAttrConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                CardAttrConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/CardGrowUpConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                CardGrowUpConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/ChapterConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                ChapterConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/CommentConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                CommentConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/CommonConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                CommonConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/ConditionListConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                ConditionListConfig.Load(textAsset.text);
                curr ++;
            }));
            // DailyTaskConfig.Load fills both its id index and its type index in this callback.
            // Until it has run, FindConfigBytype returns an empty list for every type.
            GameEntry.Resource.LoadAsset(string.Format("{0}/DailyTaskConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                DailyTaskConfig.Load(textAsset.text);
                curr ++;
            }));
            // DateConfig and the following DateStageConfig are parsed in separate callbacks with
            // no order between them. Code that joins the two should run after this coroutine ends.
            GameEntry.Resource.LoadAsset(string.Format("{0}/DateConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                DateConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/DateStageConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                DateStageConfig.Load(textAsset.text);
                curr ++;
            }));
            // The asset path must match the file's name exactly, DorpWay spelling included. A name
            // that does not resolve never reaches the success delegate, which leaves the counter
            // one short.
            GameEntry.Resource.LoadAsset(string.Format("{0}/DorpWayConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                DorpWayConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/DungeonConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                DungeonConfig.Load(textAsset.text);
                curr ++;
            }));
            // Once this callback has run, FavorConfig records answer per-role lookups through
            // GetFavorExpRoleId.
            GameEntry.Resource.LoadAsset(string.Format("{0}/FavorConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                FavorConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/FunctionUnlockConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                FunctionUnlockConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/GiftConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                GiftConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/GuideConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                GuideConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/IconConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                IconConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/ItemConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                ItemConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/LanguageConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                LanguageConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/LevelConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                LevelConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/MemoryConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                MemoryConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/MemoryPoolConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                MemoryPoolConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/MessageConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                MessageConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/MusicConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                MusicConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/NameConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                NameConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/NewsfeedConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                NewsfeedConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/PayConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                PayConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/PersonalExpConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                PersonalExpConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/PersonalFileConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                PersonalFileConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/RewardConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                RewardConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/RoleConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                RoleConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/RoleActionConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                RoleActionConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/RoleModelConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                RoleModelConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/SceneConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                SceneConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/SignInConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                SignInConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/SocialConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                SocialConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/StoreConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                StoreConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/StoryConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                StoryConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/TelephoneConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                TelephoneConfig.Load(textAsset.text);
                curr ++;
            }));
            GameEntry.Resource.LoadAsset(string.Format("{0}/TimeConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                TimeConfig.Load(textAsset.text);
                curr ++;
            }));
            // Last of the 44 requests. Counting every LoadAsset call from AnimationConfig to here
            // gives the total compared against below.
            GameEntry.Resource.LoadAsset(string.Format("{0}/TimeTaskConfig.json", dir), typeof(TextAsset), new LoadAssetCallbacks(delegate (string assetName, object asset, float duration, object ud)
            {
                TextAsset textAsset = asset as TextAsset;
                TimeTaskConfig.Load(textAsset.text);
                curr ++;
            }));


            // Polls once per frame rather than waiting on one callback, because the requests
            // report back one by one and only the shared counter shows when all are done.
            while (true)
            {
                // Yields before the first check, so the coroutine always spans at least one frame
                // even if every callback already ran while the requests were being issued.
                yield return null;
                // 44 equals the number of requests above. With 43 tables parsed the loop yields
                // again; at 44 it breaks and the coroutine ends, which a waiting caller sees as
                // completion. If one table never succeeds, the counter stays below 44 and the loop
                // never breaks.
                if (curr >= 44)
                    break;
            }
            
        }

    }
}
