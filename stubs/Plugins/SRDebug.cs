// Stand-in for SRDebugger (the in-game debug panel): nothing is drawn, Init only says so.
public static class SRDebug
{
    public static void Init()
    {
        System.Console.WriteLine("SRDebugger panel ready (stand-in)");
    }
}
