// Stand-in for the host program of the security-system core. It loads SecurOs.dll, creates DriverInfo and
// DriverClass as the core does, and starts the driver in the role its arguments give:
//   CoreHost.exe host|workstation DEVICE_FILE [PORT]
// Then it reads commands from stdin:
//   control SDN DEVTYPE ACTION [PARAM]   a command from the operator
//   windows 1|0                          show or hide the driver's windows
//   reload                               reload the configuration
//   quit                                 stop the driver and exit
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Fors.Bastion.Com;

namespace CoreHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || (args[0] != "host" && args[0] != "workstation"))
            {
                Console.Error.WriteLine("usage: CoreHost.exe host|workstation DEVICE_FILE [PORT]");
                return 2;
            }
            var isHost = args[0] == "host";
            var port = args.Length > 2 ? int.Parse(args[2]) : 1;
            var core = new InMemoryCore(args[1], isHost);

            // The core finds the driver's classes by their COM identity.
            var driver = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SecurOs.dll"));
            var info = (IBDriverInfo2)Activator.CreateInstance(driver.GetTypes().First(t => t.Name == "DriverInfo"));
            var classType = driver.GetTypes().First(t => t.GetCustomAttribute<GuidAttribute>() != null &&
                                                         new Guid(t.GetCustomAttribute<GuidAttribute>().Value) == info.DriverClassCLSID);
            var driverClass = (IBCustomDeviceClass)Activator.CreateInstance(classType);
            driverClass.Core = core;
            core.Print($"driver {info.DRIVERID} loaded as {(isHost ? "driver host" : "workstation")}");

            IBCustomDevice instance = null;
            IBNetDriver client = null;
            if (isHost)
            {
                instance = (IBCustomDevice)driverClass.CreateInst(port, 0);
                instance.Restore();
            }
            else
            {
                client = driverClass.CreateClient(port, 0);
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    switch (words[0])
                    {
                        case "control":
                            var sdn = int.Parse(words[1]);
                            var devType = int.Parse(words[2]);
                            var action = int.Parse(words[3]);
                            var param = words.Length > 4 ? words[4] : null;
                            // On the driver host the core commands the driver instance; on a workstation the driver class.
                            var done = isHost
                                ? instance.ControlDevice(sdn, devType, action, Environment.UserName, TControlSource.rtOperator, param)
                                : driverClass.RemoteControlDevice(sdn, devType, action, Environment.UserName, TControlSource.rtOperator, param);
                            core.Print($"control {sdn} {action}: {done}");
                            break;
                        case "windows":
                            driverClass.DrvWindows(int.Parse(words[1]));
                            break;
                        case "reload":
                            driverClass.ReloadConfig(port);
                            core.Print("reloaded");
                            break;
                        case "quit":
                            if (isHost)
                            {
                                instance.Wait();
                                instance.DestroyDone();
                            }
                            else
                            {
                                client.DestroyDone();
                            }
                            core.Print("stopped");
                            // Mono may hold a returned process for half a minute on an idle pool thread; the host ends now.
                            Environment.Exit(0);
                            return 0;
                        default:
                            Console.Error.WriteLine("unknown command: " + words[0]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
            return 0;
        }
    }
}
