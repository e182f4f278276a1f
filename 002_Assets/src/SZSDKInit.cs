/*
 * Awake adds an SzSdkIOSImpl to this object, registers OnLogin as its login callback and starts a
 * login; OnLogin then stores the data in SDK_LOGIN_DATA, which stays null until that callback
 * runs.
 */
using UnityEngine;

/// <summary>
/// SZ SDK 接入：启动场景里的对象，以游客登录并保存登录数据
/// </summary>
public class SZSDKInit : MonoBehaviour
{
    public const int GAME_ID = 1;

    public static LoginData SDK_LOGIN_DATA { get; private set; }

    private static AbsSzSdk s_sdk;

    private void Awake()
    {
        s_sdk = gameObject.AddComponent<SzSdkIOSImpl>();
        s_sdk.loginCallBack = OnLogin;
        SzSdk.Login(gameObject.name);
    }

    public static void switchAccount()
    {
        SzSdk.SwitchAccount(s_sdk.gameObject.name);
    }

    private static void OnLogin(LoginData loginData)
    {
        Debug.Log($"SZ SDK login: {loginData.guid}");
        SDK_LOGIN_DATA = loginData;
    }
}
