using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SecurOs.Common;
using Xunit;

namespace SecurOs.Tests
{
    /// <summary>
    /// A workstation driver with the video client stand-in that it starts itself, and the video server stand-in.
    /// </summary>
    public class VideoClientTests
    {
        [Fact]
        public void WorkstationDrivesTheClientAndAnswersIt()
        {
            var today = DateTime.Today.ToString("yyyy-MM-dd");

            var remembered = new WindowsList();
            remembered.RemoveAll();
            remembered.Add("127.0.0.1", 1, new StoredWindow { CameraIndex = 1, Type = StoredWindowType.Live });
            // The client runs where the system code page is not UTF-8; the messages still carry Cyrillic whole.
            var locale = Environment.GetEnvironmentVariable("LC_ALL");
            Environment.SetEnvironmentVariable("LC_ALL", "C");

            using (var server = new VideoServerProcess())
            using (var host = new DriverTestHost(false, file => server.Configure(DriverTestHost.Find(file, 2))))
            {
                var log = host.ClientLog;
                string Seen(string text)
                {
                    try
                    {
                        return VideoServerProcess.Until(() => File.ReadAllLines(log).FirstOrDefault(x => x.Contains(text)), 40000);
                    }
                    catch (TimeoutException)
                    {
                        throw new TimeoutException($"the client did not show \"{text}\":\n{File.ReadAllText(log)}");
                    }
                }
                void Type(string line) => File.AppendAllText(host.ClientInput, line + Environment.NewLine);

                // As CreateClient joins it, but reached behind the licence check, which the stand-in core never passes.
                var driver = new IntDrvClass(1, 0, host.Core);
                driver.LoadDevices();
                try
                {
                    // The client is started and connected, and the remembered window reopened.
                    Seen("driver connected");
                    Assert.Contains("CameraName=Камера 1", Seen("received ViewWindowVideo CameraIndex=1"));
                    Seen("rtp 1 start rtsp://127.0.0.1:18554/live/1");

                    // Live video and archive with their URLs; the archive's intervals from the server.
                    driver.ShowVideo(5, false);
                    Seen("rtp 2 start rtsp://127.0.0.1:18554/live/2");
                    driver.PlayArchive(3, DateTime.Today.AddMinutes(15));
                    Seen($"start rtsp://127.0.0.1:18554/archive/1?start={today}T00:15:00");
                    Seen("intervals camera 1 of 127.0.0.1: 00:10:00-00:20:00");

                    // The archive window's agent pauses, resumes and estimates the position from its start.
                    Type("archive-pause 127.0.0.1 1");
                    Seen("rtp 3 pause");
                    Type("archive-play 127.0.0.1 1");
                    Seen("rtp 3 play");
                    Type("archive-frame 127.0.0.1 1");
                    Assert.StartsWith($"position {today} 00:15:0", Seen("position"));

                    // A closed window remembered, kept in the file, then forgotten.
                    Type("live-close 127.0.0.1 2 true 10 20 300 200");
                    VideoServerProcess.Until(() =>
                    {
                        var kept = new WindowsList();
                        kept.Load();
                        return kept.GetItems("127.0.0.1").FirstOrDefault(x => x.CameraIndex == 2 && x.Left == 10 && x.Width == 300 && x.Height == 200);
                    });

                    // A reload with the client connected: polyscreen settings, the server connect, signal-lost marks.
                    driver.ReloadDevices();
                    Seen("received ApplyPolyscreenSettings");
                    Seen("received Connect RegistratorIP=127.0.0.1");
                    Seen("received SetSignalLostMsg");

                    Type("live-close 127.0.0.1 2 false 0 0 0 0");
                    VideoServerProcess.Until(() => driver.OpenWindows.GetItems("127.0.0.1").Any(x => x.CameraIndex == 2) ? null : "");

                    Type("restart-live 127.0.0.1 2");
                    Seen("received RestartVideo");
                    Assert.Contains("LiveUrl=rtsp://127.0.0.1:18554/live/2", Seen("received RestartVideo"));
                    Type($"restart-archive 127.0.0.1 1 {today}T00:12:00");
                    Assert.Contains($"Url=rtsp://127.0.0.1:18554/archive/1?start={today}T00:12:00", Seen("received RestartArchiveVideo"));

                    // Show/hide and close all, which waits for the client's answer.
                    driver.ShowAll(false);
                    Seen("received ShowDriverWindows Visible=False");
                    driver.CloseAll();
                    Seen("all windows closed");
                    Assert.Empty(driver.OpenWindows.GetItems("127.0.0.1"));
                }
                finally
                {
                    driver.ExitDevices();
                    driver.Done();
                    Environment.SetEnvironmentVariable("LC_ALL", locale);
                }

                // The driver's stop closes the client's pipe, and the client ends by itself.
                Seen("driver disconnected");
                var client = host.ClientProcess();
                Assert.True(client == null || client.WaitForExit(15000));
            }
        }

        [Fact]
        public void ACallThatTheEndedClientLeavesUnansweredGetsNoAnswer()
        {
            using (var host = new DriverTestHost(false, file => DriverTestHost.Find(file, 2).Active = false))
            {
                var driver = new IntDrvClass(1, 0, host.Core);
                driver.LoadDevices();
                try
                {
                    VideoServerProcess.Until(() => File.ReadAllLines(host.ClientLog).FirstOrDefault(x => x == "driver connected"), 40000);
                    var client = host.ClientProcess();
                    Process.Start("kill", $"-STOP {client.Id}").WaitForExit();
                    var closing = System.Threading.Tasks.Task.Factory.StartNew(driver.CloseAll, System.Threading.Tasks.TaskCreationOptions.LongRunning);
                    System.Threading.Thread.Sleep(500);
                    client.Kill();
                    Assert.True(closing.Wait(8000));
                }
                finally
                {
                    driver.ExitDevices();
                    driver.Done();
                }
            }
        }
    }
}
