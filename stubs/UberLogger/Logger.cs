// Stand-in for UberLogger.Logger (UberLogger plug-in): holds the forward-to-Unity switch.
namespace UberLogger
{
    public static class Logger
    {
        public static bool s_forwardMessages = true;
    }
}
