/*
 * Defines a Unity component base class for a platform SDK bridge covering login, payment, sharing,
 * friends, local notifications, gift codes, feature flags and analytics logging. Every request
 * method is virtual and empty here, and getFunctionState returns false, so a subclass supplies the
 * real behaviour. Results come back as strings through the public underscore-prefixed callback
 * methods. These parse login and payment results from JSON, pass the other results on unchanged,
 * and forward each to a delegate field the game assigns. The comment on logActivate asks that
 * setDataAnalyticsConfig be called before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public delegate void SzLoginCallBack(LoginData loginData);

public delegate void SzPayCallBack(PayData payData);

public delegate void SzCallBack(String data);

/// <summary>
/// Members start at 1, so a default-initialised value of 0 matches no named member.
/// </summary>
public enum SzFriendType
{
    Facebook = 1
}

public enum SzLanguageType
{
    SimplifiedChinese = 1,
    English = 2
}

/// <summary>
/// Fields are public so JsonUtility.FromJson can fill them by key; keys absent from the JSON leave
/// the defaults, which are null strings and 0.
/// </summary>
public class BasciData
{
    public string code; //格式 000 代表成功
    public string message; //描述
    public double timestamp; //时间戳
}

public class LoginData : BasciData
{
    /// <summary>
    /// Held as a double, so whole numbers above 2^53 cannot be represented exactly.
    /// </summary>
    public double guid; //唯一 ID 而中传递 string
    public string sessionId;
}

public class PayData : BasciData
{
    public string orderId; //订单号
    public string productId; //商品 id
}

public abstract class AbsSzSdk : MonoBehaviour
{
    /// <summary>
    /// Assigned by the game; while a field is null, the matching callback method discards its
    /// result.
    /// </summary>
    public SzLoginCallBack loginCallBack;
    public SzPayCallBack payCallBack;
    public SzCallBack shareCallBack;
    public SzCallBack friendsCallBack;

    public SzCallBack redeemGiftCallBack;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="cpId">ID</param>
    /// <param name="appId">ID</param>
    /// <param name="appSecret">ID</param>
    /// <param name="userChannelId">ID</param>
    /// <param name="appSource">360</param>
    /// <param name="gameId">0</param>
    public virtual void initSDK(int cpId, int appId, string appSecret, string userChannelId, String appSource, int gameId)
    {

    }

    /// <summary>
    /// 登录
    /// </summary>
    public virtual void login(bool autoLogin, bool guestLogin)
    {

    }

    /// <summary>
    /// 设置 LOG 开关
    /// </summary>
    public virtual void setLogState(bool isOutput)
    {

    }

    /// <summary>
    /// 设置sdk语言
    /// </summary>
    public virtual void setLanguage(SzLanguageType languageType)
    {

    }

    /// <summary>
    /// 切换账号
    /// </summary>
    public virtual void switchAccount()
    {
    }

    /// <summary>
    /// 绑定账号
    /// </summary>
    public virtual void bindAccount()
    {
    }
    /// <summary>
    /// The result is parsed into LoginData only when a listener is set, so with no listener the
    /// JSON is never read.
    /// </summary>
    public void _loginCallBack(String resultStr)
    {
        if (loginCallBack != null)
        {
            loginCallBack(JsonUtility.FromJson<LoginData>(resultStr));
        }
    }

    /// <summary>
    /// 支付
    /// </summary>
    public virtual void pay(String gameRoleId, string productId, String nick, int areaId, String extra)
    {

    }

    public virtual void checkOrder()
    {

    }

    /// <summary>
    /// The raw string is logged only when a listener exists, before it is parsed into PayData.
    /// </summary>
    public void _payCallBack(String resultStr)
    {
        if (payCallBack != null)
        {
            Debug.Log("_payCallBack:" + resultStr);
            payCallBack(JsonUtility.FromJson<PayData>(resultStr));
        }
    }

    /// <summary>
    /// 分享
    /// </summary>
    public virtual void share(String shareUrl)
    {

    }

    /// <summary>
    /// The share result is not parsed; the listener gets the raw string.
    /// </summary>
    public void _shareCallBack(String resultStr)
    {
        if (shareCallBack != null)
        {
            shareCallBack(resultStr);
        }
    }

    /// <summary>
    /// 获取 Facebook 的关联信息
    /// </summary>
    public virtual void getFriendsList(SzFriendType type)
    {
    }

    /// <summary>
    /// Like the share callback, the friends result is forwarded as an unparsed string.
    /// </summary>
    public void _friendsCallBack(String resultStr)
    {
        if (friendsCallBack != null)
        {
            friendsCallBack(resultStr);
        }
    }

    /// <summary>
    /// 取消本地推送
    /// </summary>
    public virtual void cancelNotification(int notificationId)
    {

    }

    /// <summary>
    /// 发布一个本地推送
    /// </summary>
    public virtual void sendNotification(int id, int seconds, string tip, bool foreground)
    {

    }

    /// <summary>
    ///  礼包兑换码
    /// </summary>
    public virtual void redeemGift(String gameUserId, String gameServerCode, String code)
    {
    }

    /// <summary>
    /// The gift-code result is forwarded as an unparsed string, and only if a listener is assigned.
    /// </summary>
    public void _redeemGiftCallBack(String resultStr)
    {
        if(redeemGiftCallBack != null)
        {
            redeemGiftCallBack(resultStr);
        }
    }
    
    /// <summary>
    /// 某项功能是否开启
    /// </summary>
    public virtual bool getFunctionState(string functionKey, string gameSerCode)
    {
        // The base class treats every feature as off until a subclass overrides this.
        return false;
    }



    
    /// <summary>
    ///  开头设置Analytics
    /// </summary>
    public virtual void setDataAnalyticsConfig(string roleID, int areaID, int registerTimestamp)
    {
    }
    
    /// <summary>
    ///  在 setDataAnalyticsConfig 函数调用后调用 此方法
    /// </summary>
    public virtual void logActivate()
    {

    }

    /// <summary>
    /// 探索log
    /// </summary>
    public virtual void logExplorer(int coin, int cash, int level, string virusId, int virusType)
    {

    }

    /// <summary>
    /// 玩家资料log
    /// </summary>
    public virtual void logUserInfo(int coin, int cash, int level, string name, string gender, string local,string nick,
                                    string tz,string email,Dictionary<string, int> itemDict, string statusType, string statusInfo)
    {

    }


  

    /// <summary>
    /// 充值log
    /// </summary>
    /// <param name="amount">金额</param>
    public virtual void logRecharge(int coin, int cash, int level, string orderId, string itemId, double amount, int payment_type)
    {

    }

    /// <summary>
    /// 钻石消耗log
    /// </summary>
    public virtual void logUseCash(int coin, int cash, int level, string channel, int amount)
    {

    }

    /// <summary>
    /// 角色升级log
    /// </summary>
    public virtual void logLevelUp(int coin, int cash, int level)
    {

    }

    /// <summary>
    /// 系统升级log
    /// </summary>
    public virtual void logUpgrade(int coin, int cash, int level, string objective, string item, String formLevel,
        String changeLev, String targetLev)
    {

    }

    /// <summary>
    /// 资源获得log
    /// </summary>
    public virtual void logResourceOutput(int coin, int cash, int level, Dictionary<string, int> itemDict, string channel)
    {

    }

    /// <summary>
    /// 消费log
    /// </summary>
    public virtual void logResourceInput(int coin, int cash, int level, Dictionary<string, int> itemDict, string channel)
    {

    }

    /// <summary>
    ///  钻石变化log
    /// </summary>
    public virtual void logFinanceCash(int coin, int cash, int level, string item, int amount,
        int value, int consume_type)
    {

    }

    /// <summary>
    /// 物品价值重新分配
    /// </summary>
    public virtual void logFinanceTrans(int coin, int cash, int level, string item, int amount,
        int value, Dictionary<string, int> to_item_dict)
    {

    }

    /// <summary>
    /// 新手引导步骤
    /// </summary>
    public virtual void logTutorialStep(int coin, int cash, int level, int stepId)
    {

    }

    /// <summary>
    /// 用户行为
    /// </summary>
    public virtual void logUserOrbit(int coin, int cash, int level, string module, string action, string info, int info2)
    {

    }

    /// <summary>
    /// 加载状态
    /// </summary>
    public virtual void logLoadStep(int coin, int cash, int level, string loadStep)
    {

    }

    /// <summary>
    /// 特殊情况
    /// </summary>
    public virtual void logSpecialDetail(int coin, int cash, int level, string type, string info)
    {

    }

    /// <summary>
    /// Builds a JSON-style object string with each value quoted as a string. For example,
    /// {"gold"→5, "gem"→2} gives {"gold":"5","gem":"2"}, in the dictionary's enumeration order, and
    /// an empty dictionary gives {}. A null dictionary makes the LINQ Select throw
    /// ArgumentNullException.
    /// </summary>
    public static string dicToMap(Dictionary<string,int> dictionary) {
        IEnumerable<string> kvpStrings = dictionary.Select(kvp => string.Format("\"{0}\":\"{1}\"", kvp.Key, kvp.Value));
        return "{" + string.Join(",", kvpStrings.ToArray()) + "}";

    }
}
