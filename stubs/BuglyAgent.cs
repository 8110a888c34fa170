// Stand-in for the Tencent Bugly Unity plug-in (a crash-report service, not rebuilt): it only records that
// the exception handler was enabled.
public sealed class BuglyAgent
{
    public static bool IsExceptionHandlerEnabled { get; private set; }

    public static void EnableExceptionHandler() { IsExceptionHandlerEnabled = true; }
}
