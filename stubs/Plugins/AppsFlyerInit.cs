// Stand-in for the AppsFlyer SDK wrapper: the device id AppsFlyer would report, made once per run.
public static class AppsFlyerInit
{
    private static readonly string s_deviceId = "af-" + System.Guid.NewGuid().ToString("N");

    public static string Get_Device_ID()
    {
        return s_deviceId;
    }
}
