/*
 * Shared constants and plain data classes for the protocol. DBOType holds a type-name string for
 * each stored record kind. ResBase carries an optional error object; the procedures treat it as
 * success when it is absent or its errno is zero. The DBObject subclasses each add their own
 * fields to the uuid, user id and id shared by stored records. The remaining classes are nested
 * pieces such as reward, favor, file, dialog and sign-in entries.
 */
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using UnityEngine.Networking;

namespace DalveTec
{
    /// <summary>
    /// Game-wide settings held in plain static fields, so any code can change them at runtime.
    /// </summary>
    public class ECommon
    {
        public static int MaxNameLenth = 20;
        public static string DefaultName = "Brad Pitt";
        public static bool CanJump = false;
        public static int grade = 1;
        public static double MoveSpeed = 1.3; 
    }

    /// <summary>
    /// Protocol version as a code and a display name. They are separate fields, so both must be
    /// updated together.
    /// </summary>
    public class ProtoVersion
    {
        public static int versionCode = 231;
        public static string versionName = "2.3.1";
    }

    public class DBOType
    {
        /// <summary>
        /// Each value equals its field name, e.g. RoleInfo holds "RoleInfo", matching the class of
        /// the same name below.
        /// </summary>
        public static string RoleInfo = "RoleInfo";
        public static string LevelInfo = "LevelInfo";
        public static string ItemInfo = "ItemInfo";
        public static string CardInfo = "CardInfo";
        public static string UserInfo = "UserInfo";
        public static string DateInfo = "DateInfo";
        public static string SocialInfo = "SocialInfo";
        public static string CustomInfo = "CustomInfo";
        public static string TaskInfo = "TaskInfo";
        public static string DungeonInfo = "DungeonInfo";
    }

    public class DBBase
    {
    }

    public class ResBase
    {
        /// <summary>
        /// Null when the reply had no error. The login handler also treats errno 0 as success and
        /// -1 as a new account to be created.
        /// </summary>
        public ErrorObject err;
    }

    public class ErrorObject
    {
        public int errno;
        public string msg;
    }

    /// <summary>
    /// Base for stored records, giving each a uuid, an owning user id and a numeric id.
    /// </summary>
    public class DBObject : DBBase
    {
        public string uuid;
        public long usrid;
        public int id;
    }

    /// <summary>
    /// Stored record with a uuid but no owning user id, unlike DBObject.
    /// </summary>
    public class DBGlobalObject : DBBase
    {
        public string uuid;
    }

    public class RoleInfo : DBObject
    {
        public RoleFavorInfo favorData;
        public List<RoleFileInfo> fileData;
        public int fileStar;
    }

    public class LevelInfo : DBObject
    {
        public int historyStar;
        public int historyStore;
        public LevelPrivilegeType privilege;
        public int challengeTimeLeft;//存疑
        public RewardState firstRewardState;//存疑
    }

    /// <summary>
    /// A generic reward entry: a type code, an id within that type and a count.
    /// </summary>
    public class RewardInfo
    {
        public int type;
        public int id;
        public int count;
    }

    /// <summary>
    /// Experience before and after a change for one card, so the gain is afterExp minus beforeExp;
    /// 40 to 75 is a gain of 35.
    /// </summary>
    public class CardExpInfo
    {
        public int id;
        public int beforeExp;
        public int afterExp;
    }

    public class ItemInfo : DBObject
    {
        public int count;
    }

    public class CardInfo : DBObject
    {
        public int star;
        public int level;
        public int exp;
        public int stage;
        public string ownRewardStars;
        public GameBoolenState preEventUnlock;
    }

    public class RoleFavorInfo
    {
        public int grade;
        public int exp;
    }

    public class SZ_MessageInfo
    {
        public int messageId;
        public string messageName;
        public SZ_MessageBodyInfo messageBody;
        public string messageDetailUrl;
        public List<SZ_IemInfo> itemList;
    }

    public class SZ_MessageBodyInfo
    {
        public int languageID;
        public string tittle;
        public string content;
    }

    public class SZ_IemInfo
    {
        public string itemCode;
        public int itemNum;
    }

    public class RoleFileInfo
    {
        public int id;
        public List<int> openedPlaceArr;
    }

    /// <summary>
    /// Pairs a status with two rewards. The field named CardInfo is a RewardInfo, not the CardInfo
    /// class above.
    /// </summary>
    public class CardRoleStatusInfo
    {
        public int id;
        public int status;
        public RewardInfo RewardInfo;
        public RewardInfo CardInfo;
    }

    public class GuideInfo
    {
        public int guideId;
        public int guideStep;
    }

    public class UserInfo : DBObject
    {
        public int level;
        public string name;
        public int currExp;
        public long viRecoverFinishStamp;
        public long dungeonItemRecoverFinishStamp;
        public long serverTimeStamp;
        public List<int> guideList;
        public int vitOverflow;
        public int dungeonItemOverflow;
        public long lastTimeFreeDrawCard;
        public int cardPropCount;
        public List<CardRoleStatusInfo> drawCardInfo;
        public int weekActivity;
        public int addProbability;
        public SignInInfo signInInfo;
        public string createTime;
        public long lastLoginTimeStamp;
    }

    public class DialogInfo
    {
        public DialogState dialogState;
        public int socialId;
        public List<string> eventIds;
    }

    public class StageInfo
    {
        public int id;
        public DateStageState state;
    }

    public class DateInfo : DBObject
    {
        public DialogState state;
        public List<StageInfo> stageList;
    }

    public class SocialInfo : DBObject
    {
        public List<DialogInfo> messageData; //显示的是信
        public List<DialogInfo> newsfeedData; //显示的动态卡，
        public List<DialogInfo> phoneData; //显示的是通话
        public List<DateInfo> dateData;
    }

    public class CustomInfo : DBObject
    {
        public string hashKey;
        public string content;
    }

    public class LevelStarReward
    {
        public int star;
        public List<RewardInfo> rewards;
    }

    public class TaskInfo : DBObject
    {
        public int type;
        public long startTime;
        public int timeId;
    }

    public class SignInInfo
    { 
        public int id;
        public int status;
        public long time;
    }

    /// <summary>
    /// Per task id, holds a progress count and an int receive flag.
    /// </summary>
    public class TaskState
    {
        public int id;
        public int num;
        public int isReceive;
    }
}
