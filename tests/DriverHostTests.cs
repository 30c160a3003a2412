/*
 * Runs the driver on InMemoryCore through DriverTestHost and checks its behaviour. Covered are
 * startup loading of the device tree and licence lists, and registry registration. Also covered
 * are state-to-message and state-to-DevState mapping, message lookup for analytics and plate
 * events, and the parsing helpers. The rest covers timers re-armed from their own callback and the
 * window, archive and reload commands. Tests that need devices first edit a copy of the sample
 * device file through the host's callback, and dispose the host afterwards so its temp files are
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fors.Bastion.Com;
using Microsoft.Win32;
using SecurOs.Client;
using SecurOs.Common;
using SecurOs.Messages;
using SecurOsModels;
using Xunit;

namespace SecurOs.Tests
{
    public class DriverHostTests
    {
        [Fact]
        public void HostStartLoadsTreeRegistersLicenceListsAndResetsIcons()
        {
            // The callback edits the file before the core reads it, so these extra devices are
            // present from the first load.
            using (var host = new DriverTestHost(true, file =>
                   {
                       // A camera under the inactive server and a licence under a camera without analytics stay unlicensed.
                       DriverTestHost.Find(file, 6).Children.Add(new DeviceRecord { Sdn = 7, DevType = 1, Address = 1 });
                       DriverTestHost.Find(file, 5).Children.Add(new DeviceRecord { Sdn = 8, DevType = 37 });
                       // A child of a type the driver does not know is left out of its tree.
                       DriverTestHost.Find(file, 2).Children.Add(new DeviceRecord { Sdn = 9, DevType = 99 });
                   }).StartHost())
            {
                // After start every device in the core must hold State 2, whatever it was in the
                // file.
                Assert.All(host.Core.AllDevices, device => Assert.Equal(2, device.State));
                // Each licence list is sorted so the comparison does not depend on the order the
                // driver filed them in.
                var lists = host.Core.LicenseLists.Values.Select(x => x.OrderBy(s => s).ToArray()).ToList();
                Assert.Contains(new uint[] { 3, 5 }, lists);
                Assert.Contains(new uint[] { 4 }, lists);
                // Exactly two lists, {3, 5} and {4}, means none of the added devices 7, 8 or 9 got
                // into any list.
                Assert.Equal(2, lists.Count);
                // Start also writes the settings JSON next to the driver assembly.
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(DriverClass).Assembly.Location), "SecurOsSettings.json")));
            }
        }

        [Fact]
        public void RegistrationFilesAndRemovesTheCategoryKey()
        {
            Assert.NotEqual(Guid.Empty, typeof(IBCustomDeviceClass).GUID);
            // The key is the class's category entry under HKEY_CLASSES_ROOT: CLSID\{class
            // guid}\Implemented Categories\{category guid}.
            var key = $"CLSID\\{typeof(DriverInfo).GUID:B}\\Implemented Categories\\{typeof(IBCustomDeviceClass).GUID:B}";
            // Reg must create the key and Unreg must delete it again, so the test leaves the
            // registry as it found it.
            DriverInfo.Reg(typeof(DriverInfo));
            using (var filed = Registry.ClassesRoot.OpenSubKey(key))
                Assert.NotNull(filed);
            DriverInfo.Unreg(typeof(DriverInfo));
            using (var removed = Registry.ClassesRoot.OpenSubKey(key))
                Assert.Null(removed);
        }

        /// <summary>
        /// Builds a driver directly on the host's core instead of through StartHost; callers end it
        /// with Done.
        /// </summary>
        private static IntDrvClass LoadDriver(DriverTestHost host)
        {
            var driver = new IntDrvClass(1, 0, host.Core);
            driver.LoadDevices();
            return driver;
        }

        [Fact]
        public void StateNamesGiveTheirMessagesAndIcons()
        {
            // Server Sdn 2 is made inactive before loading.
            using (var host = new DriverTestHost(true, file => DriverTestHost.Find(file, 2).Active = false))
            {
                var driver = LoadDriver(host);
                var server = (Registrator)driver.GetDeviceBySdn(2);
                var camera = (Camera)driver.GetDeviceBySdn(3);

                var serverTexts = new Dictionary<RegistratorState, string>
                {
                    [RegistratorState.RegistratedWork] = "Подключен",
                    [RegistratorState.RegistratedNoWork] = "Нарушение связи!",
                    [RegistratorState.NotRegistrated] = "Ошибка подключения!",
                    [RegistratorState.Undefined] = "Отключен",
                    [RegistratorState.PasswordIncorrect] = "Неверное имя пользователя или пароль!"
                };
                // Every server state must map to its own message text.
                foreach (var pair in serverTexts)
                    Assert.Equal(pair.Value, DeviceMessageInfoList.GetMsgFor(server, pair.Key).Text);

                var cameraTexts = new Dictionary<CameraState, string>
                {
                    [CameraState.CameraOnline] = "Нормальное состояние.",
                    [CameraState.CameraReconfiguration] = "Отсутствие видеосигнала!",
                    [CameraState.CameraMotion] = "Зафиксировано движение!",
                    [CameraState.CameraOffline] = "Недоступно."
                };
                foreach (var pair in cameraTexts)
                    Assert.Equal(pair.Value, DeviceMessageInfoList.GetMsgFor(camera, pair.Key).Text);

                // DevState follows State: RegistratedWork gives Normal and NotRegistrated gives
                // Trouble. For cameras, motion gives Alarm and a lost video signal
                // (CameraReconfiguration) gives Trouble.
                server.State = RegistratorState.RegistratedWork;
                Assert.Equal(DeviceState.Normal, server.DevState);
                server.State = RegistratorState.NotRegistrated;
                Assert.Equal(DeviceState.Trouble, server.DevState);
                camera.SetState(CameraState.CameraMotion, DateTime.Now);
                Assert.Equal(DeviceState.Alarm, camera.DevState);
                camera.SetState(CameraState.CameraReconfiguration, DateTime.Now);
                Assert.Equal(DeviceState.Trouble, camera.DevState);
                driver.Done();
            }
        }

        [Fact]
        public void MessagePicksForAnalyticsAndPlates()
        {
            // Analytic events and plate results are looked up to fixed message codes, e.g.
            // Entrance with Unknown status gives 11 and ForbiddenDirection with Blacklist gives
            // 70.
            Assert.Equal(52, DeviceMessageInfoList.GetMsgFor(AnalyticEventType.CounterObject).MessageCode);
            Assert.Equal(11, DeviceMessageInfoList.GetMsgFor(TokenRecognizeMoveDirection.Entrance, TokenRecognizeStatus.Unknown, null).MessageCode);
            Assert.Equal(70, DeviceMessageInfoList.GetMsgFor(TokenRecognizeMoveDirection.ForbiddenDirection, TokenRecognizeStatus.Blacklist, null).MessageCode);
            // A direction outside the enum is rejected with ArgumentOutOfRangeException, not
            // mapped to a default.
            Assert.Throws<ArgumentOutOfRangeException>(() => DeviceMessageInfoList.GetMsgFor((TokenRecognizeMoveDirection)9, TokenRecognizeStatus.AccessAllowed, null));
            var message = DeviceMessageInfoList.GetMsgFor(TokenRecognizeMoveDirection.Departure, TokenRecognizeStatus.AccessAllowed, null);
            // Data set on the looked-up message is quoted into its text. EndsWith is used because
            // the text starts with something other than this sentence.
            message.Data = "A123BC";
            Assert.EndsWith("Выезд ТС 'A123BC' со статусом 'Допуск разрешен'", message.ToString("Камера"));
        }

        [Fact]
        public void UtilsParsing()
        {
            // Worked values: Up at speed 5 gives tilt 1, Down_Right at 250 gives pan 10 and tilt
            // -10, and Zoom_out at 55 gives zoom -5. Down and zoom-out come out negative.
            Assert.Equal(1, PtzCommand.Up.ParsePtzCmd(5).TiltSpeed);
            Assert.Equal(10, PtzCommand.Down_Right.ParsePtzCmd(250).PanSpeed);
            Assert.Equal(-10, PtzCommand.Down_Right.ParsePtzCmd(250).TiltSpeed);
            Assert.Equal(-5, PtzCommand.Zoom_out.ParsePtzCmd(55).ZoomSpeed);
            Assert.Equal(AnalyticEventType.CrossLine, "lineCross".ParseEventType());
            Assert.Equal(AnalyticEventType.CounterObject, "crossCounter".ParseEventType());
            // The settings key "PRESET.name.count" carries a string "3" that must bind to the
            // integer PresetNameCount.
            Assert.Equal(3, Newtonsoft.Json.JsonConvert.DeserializeObject<SecurOs.Contracts.Settings>("{\"PRESET.name.count\":\"3\"}").PresetNameCount);
            Assert.Throws<ArgumentException>(() => "unknown".ParseEventType());
            Assert.Equal(CameraState.Connected, "ARMED".ParseCamState());
            // A null state string gives Undefined instead of throwing.
            Assert.Equal(CameraState.Undefined, ((string)null).ParseCamState());
            // Only dotted addresses with four parts, each at most 255, pass, so host names and
            // three-part addresses fail.
            Assert.True(Utils.CheckIp("127.0.0.1"));
            Assert.False(Utils.CheckIp("256.0.0.1"));
            Assert.False(Utils.CheckIp("localhost"));
            Assert.False(Utils.CheckIp("1.2.3"));
        }

        [Fact]
        public void TimersSetAgainFromTheirDelegateFireAgain()
        {
            var firings = new System.Collections.Concurrent.BlockingCollection<int>();
            IntervalTimer timer = null;
            var count = 0;
            // The callback changes the interval from inside its own first firing. The test needs a
            // second firing to prove the timer stays armed. The counter uses Interlocked because
            // firings may come on different threads.
            timer = new IntervalTimer(() => { if (System.Threading.Interlocked.Increment(ref count) == 1) timer.ChangeInterval(50); firings.Add(0); });
            timer.Start(10);
            Assert.True(firings.TryTake(out _, 3000) && firings.TryTake(out _, 3000));

            var states = new System.Collections.Concurrent.BlockingCollection<object>();
            IntervalTimerExtand extand = null;
            // ChangeInterval with a state replaces the state handed to the next firing, so the
            // second call must see "again".
            extand = new IntervalTimerExtand(state => { states.Add(state); if ((string)state == "first") extand.ChangeInterval(50, "again"); });
            extand.Start(10, "first");
            Assert.True(states.TryTake(out _, 3000));
            Assert.True(states.TryTake(out var again, 3000));
            Assert.Equal("again", again);
        }

        [Fact]
        public void CloseAllForgetsWindowsPlayArchiveSkipsABadDeviceAndReloadReadsTheCore()
        {
            using (var host = new DriverTestHost(true, file => DriverTestHost.Find(file, 2).Active = false))
            {
                var driver = LoadDriver(host);
                // A window stored for a host address must be gone after CloseAll.
                driver.OpenWindows.Add("127.0.0.1", 1, new StoredWindow { CameraIndex = 1, Type = StoredWindowType.Live });
                driver.CloseAll();
                Assert.Empty(driver.OpenWindows.GetItems("127.0.0.1"));

                // The entry sdn "x" is not a number and must be skipped without stopping sdn 3,
                // whereas a time that cannot be parsed throws FormatException.
                driver.PlayArchive("<archive time=\"5.03.2021 7:04:09\"><devices><dev sdn=\"x\"/><dev sdn=\"3\"/></devices></archive>");
                Assert.Throws<FormatException>(() => driver.PlayArchive("<archive time=\"yesterday\"><devices/></archive>"));

                // Renaming in the core's file and reloading shows ReloadDevices reads names from
                // the core again.
                DriverTestHost.Find(host.Core.File, 3).Name = "Въезд";
                driver.ReloadDevices();
                Assert.Equal("Въезд", driver.GetDeviceBySdn(3).Name);
                driver.Done();
            }
        }
    }
}
