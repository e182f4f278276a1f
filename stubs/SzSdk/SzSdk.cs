// Stand-in for the SZ SDK's native sign-in service: it signs in as a guest whose guid is kept in
// PlayerPrefs (a new guest on switchAccount) and answers as the native side does, by calling
// `_loginCallBack(json)` by name on the components of the named object (UnitySendMessage).
using System;
using UnityEngine;

public static class SzSdk
{
    private const string GuestGuidKey = "SZ_GUEST_GUID";

    public static void Login(string callbackObjectName)
    {
        SendLogin(callbackObjectName, GuestGuid(false));
    }

    public static void SwitchAccount(string callbackObjectName)
    {
        SendLogin(callbackObjectName, GuestGuid(true));
    }

    private static string GuestGuid(bool newGuest)
    {
        string guid = PlayerPrefs.GetString(GuestGuidKey, "");
        if (newGuest || guid == "")
        {
            guid = new System.Random().NextInt64(100000000, 999999999).ToString();
            PlayerPrefs.SetString(GuestGuidKey, guid);
        }
        return guid;
    }

    private static void SendLogin(string callbackObjectName, string guid)
    {
        string json = "{\"code\":\"000\",\"message\":\"guest\",\"timestamp\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            + ",\"guid\":" + guid + ",\"sessionId\":\"" + Guid.NewGuid().ToString("N") + "\"}";
        GameObject target = GameObject.Find(callbackObjectName);
        foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
        {
            var method = component.GetType().GetMethod("_loginCallBack");
            if (method != null)
            {
                method.Invoke(component, new object[] { json });
            }
        }
    }
}
