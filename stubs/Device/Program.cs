// The start: boots the device, launches the app's MainLauncher activity, prints the screen, then
// reads one command a line from standard input until EOF (README.md lists them). A thin layer over Android.Host.Device.
using System;
using Android.Host;

namespace DeviceProgram
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Device device = Device.Boot(null, typeof(ActivityTracker.AppState).Assembly);
            // "--no-launch": the phone boots and the app is not started (e.g. to send it BOOT_COMPLETED).
            if (Array.IndexOf(args, "--no-launch") < 0) device.Launch();
            device.Pump();
            Console.WriteLine(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                try
                {
                    Console.WriteLine(device.Command(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e);
                }
            }
            device.Shutdown();
            return 0;
        }
    }
}
