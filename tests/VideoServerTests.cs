using System;
using System.Linq;
using Fors.Bastion.Com;
using SecurOsModels;
using Xunit;

namespace SecurOs.Tests
{
    /// <summary>
    /// The driver against the video server stand-in, started on free local ports.
    /// </summary>
    public class VideoServerTests
    {
        /// <summary>
        /// Polls for up to 40 s for the latest core event with the given device and code. It locks
        /// Events, since the list may change while it is polled.
        /// </summary>
        private static MsgRecord WaitEvent(DriverTestHost host, int sdn, int code) =>
            VideoServerProcess.Until(() => { lock (host.Core.Events) return host.Core.Events.LastOrDefault(e => e.Sdn == sdn && e.Code == code); }, 40000);

        [Fact]
        public void AnsweringServerIsConnectedAndAStoppedOneIsALostLink()
        {
            using (var server = new VideoServerProcess())
            using (var host = new DriverTestHost(true, file => server.Configure(DriverTestHost.Find(file, 2))).StartHost())
            {
                WaitEvent(host, 2, 3);
                server.WaitFor("socket subscribed");
                server.Stop();
                WaitEvent(host, 2, 4);
            }
        }

        [Fact]
        public void WrongPasswordAndClosedServerGiveTheConnectError()
        {
            using (var server = new VideoServerProcess())
            using (var host = new DriverTestHost(true, file =>
                   {
                       // Device 2 gets a wrong password and device 6 a port where nothing was
                       // started, so both must raise code 5.
                       server.Configure(DriverTestHost.Find(file, 2), "wrong");
                       DriverTestHost.Find(file, 6).Active = true;
                       DriverTestHost.Find(file, 6).Params["Port"] = VideoServerProcess.FreePort().ToString();
                   }).StartHost())
            {
                WaitEvent(host, 2, 5);
                WaitEvent(host, 6, 5);
                // Neither device may ever have produced code 3, the code awaited after a good
                // connect in the other tests.
                Assert.DoesNotContain(host.Core.Events.ToList(), e => e.Code == 3);
            }
        }

        [Fact]
        public void CameraAndPlateEventsReachTheCoreUnlicensed()
        {
            using (var server = new VideoServerProcess())
            using (var host = new DriverTestHost(true, file => server.Configure(DriverTestHost.Find(file, 2))).StartHost())
            {
                WaitEvent(host, 2, 3);
                server.WaitFor("socket subscribed");
                // Counts icon sets for device 3; the count taken before typing is the baseline for
                // the three expected changes.
                int CameraIcons() { lock (host.Core.IconSets) return host.Core.IconSets.Count(x => x.Item1 == 3); }
                var before = CameraIcons();

                server.Type("ATTACH 1");
                server.Type("MD_START 1");
                server.Type("CAR_LP_RECOGNIZED 1 A123BC 1");
                VideoServerProcess.Until(() => { lock (host.Core.CarRequests) return host.Core.CarRequests.FirstOrDefault(); });
                VideoServerProcess.Until(() => CameraIcons() >= before + 3 ? "" : null);
                // Every icon set for device 3 must carry 2 as its second value.
                lock (host.Core.IconSets)
                    Assert.All(host.Core.IconSets.Where(x => x.Item1 == 3), x => Assert.Equal(2, x.Item2));
                // The plate must arrive as exactly one car request.
                Assert.Equal("A123BC", host.Core.CarRequests.Single());
            }
        }

        [Fact]
        public void CameraAndServerCommandsChangeTheServerState()
        {
            using (var server = new VideoServerProcess())
            using (var host = new DriverTestHost(true, file =>
                   {
                       server.Configure(DriverTestHost.Find(file, 2));
                       // A record time of 1 and a pre-record time of 5 shape the fragment checked
                       // below.
                       DriverTestHost.Find(file, 3).Params["ArchiveRecordTime"] = "1";
                       DriverTestHost.Find(file, 3).Params["PreArchiveRecordTime"] = "5";
                   }))
            {
                // Behind the licence check, which the stand-in core never passes.
                var driver = new IntDrvClass(1, 0, host.Core);
                driver.LoadDevices();
                try
                {
                    WaitEvent(host, 2, 3);
                    driver.CallPtz(3, 2, 60);
                    server.WaitFor("camera 1 preset 2 speed 6");
                    driver.ExecutePtzCommand(3, PtzCommand.Up_Left, 50);
                    server.WaitFor("camera 1 ptz move -5,5,0");
                    driver.StartRecord(3);
                    server.WaitFor("camera 1 recording from");
                    driver.StopRecord(3);
                    server.WaitFor("camera 1 recording stopped");
                    // The fragment's start is expected 5 s before this moment, matched to the
                    // minute.
                    var start = DateTime.Now;
                    driver.RecordFragment(3);
                    server.WaitFor($"camera 1 recording from {start.AddSeconds(-5):yyyy-MM-ddTHH:mm}");
                    // The fragment also stops by itself, so a second stopped line must appear
                    // after the one from StopRecord.
                    VideoServerProcess.Until(() => server.Count("camera 1 recording stopped") == 2 ? "" : null);
                    driver.UserActionExecute(2, 2);
                    server.WaitFor("macro 2 run 1");
                }
                finally
                {
                    // Teardown runs even when an assertion fails, since this driver was created
                    // outside the host.
                    driver.DoneDevices();
                    driver.Done();
                }
            }
        }
    }
}
