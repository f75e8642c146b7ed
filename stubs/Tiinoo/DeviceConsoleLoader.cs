// Stand-in for Tiinoo.DeviceConsole.DeviceConsoleLoader (Tiinoo device console plug-in): loading the console does nothing.
namespace Tiinoo.DeviceConsole
{
    public static class DeviceConsoleLoader
    {
        public static void Load() { }
    }
}
