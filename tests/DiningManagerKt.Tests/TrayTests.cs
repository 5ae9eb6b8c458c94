/*
 * Builds DiningManager in the test process, with calls aimed at a loopback listener and its web
 * settings at localhost, then drives its tray menu items directly. xUnit makes a new instance for
 * each test, so the constructor resets the static settings and opens a fresh listener before every
 * test, and Dispose stops that listener afterward. The tests check which menu items are enabled
 * after login and logout, whether a connection reaches the listener, the single dialog each KT
 * screen shows, and that exit ends the message loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace DiningManagerKt.Tests
{
    /// <summary>DiningManager's tray menu over MainForm and the KT stand-in, in this process.</summary>
    public class TrayTests : IDisposable
    {
        private readonly TcpListener calls = new TcpListener(IPAddress.Loopback, Host.FreePort());
        private readonly DiningManager manager;

        public TrayTests()
        {
            calls.Start();
            Environment.SetEnvironmentVariable("KTPC_PCX", "localhost:" + ((IPEndPoint)calls.LocalEndpoint).Port);
            DiningManager.url = "localhost";
            DiningManager.port = Host.FreePort();
            DiningManager.protocal = "http";
            // Cleared before construction, so KtApiNewEnoughIsValid shows that creating the
            // manager is what sets it true.
            DiningManager.IS_API_VALID = false;
            manager = new DiningManager();
        }

        public void Dispose()
        {
            calls.Stop();
        }

        [Fact]
        public void KtApiNewEnoughIsValid()
        {
            Assert.True(DiningManager.IS_API_VALID);
        }

        [Fact]
        public void LoginResultSetsMenu()
        {
            DiningManager.ID = "kt01";
            DiningManager.PASSWORD = "";
            DiningManager.Login();
            Assert.True(DiningManager.loginMenu.Enabled);
            Assert.False(DiningManager.logoutMenu.Enabled || DiningManager.smsMenu.Enabled);
            // With an empty password, no connection attempt may be queued on the listener.
            Assert.False(calls.Pending());

            DiningManager.PASSWORD = "pw";
            DiningManager.Login();
            Assert.False(DiningManager.loginMenu.Enabled);
            Assert.True(DiningManager.logoutMenu.Enabled && DiningManager.smsMenu.Enabled);
            calls.AcceptTcpClient();
        }

        [Fact]
        public void LogoutLeavesKtAndSetsMenu()
        {
            DiningManager.ID = "kt01";
            DiningManager.PASSWORD = "pw";
            DiningManager.Login();
            TcpClient line = calls.AcceptTcpClient();

            DiningManager.logoutMenu.PerformClick();
            // A null read means the line closed after logout with no further message.
            Assert.Null(Host.ReadLine(line));
            Assert.True(DiningManager.loginMenu.Enabled);
            Assert.False(DiningManager.logoutMenu.Enabled || DiningManager.smsMenu.Enabled);
        }

        [Fact]
        public void KtScreensOpenFromMenu()
        {
            Assert.Contains("KT 환경설정", Assert.Single(Host.CloseDialogs(DiningManager.configMenu.PerformClick)));
            Assert.Contains("KT 비밀번호 찾기", Assert.Single(Host.CloseDialogs(DiningManager.findPasswordMenu.PerformClick)));
            Assert.Contains("KT 도움말", Assert.Single(Host.CloseDialogs(DiningManager.helpMenu.PerformClick)));
        }

        [Fact]
        public void ExitHidesIconAndEndsRun()
        {
            manager.SetAutoLogin(false);
            int ticks = 0;
            // A Windows Forms timer ticks on the message loop that Run starts, so the first tick
            // clicks exit from inside that loop.
            using (var exit = new Timer { Interval = 100 })
            {
                // a second tick means 종료 did not end the loop: end it so the test fails, not hangs
                exit.Tick += (s, e) => { if (ticks++ == 0) DiningManager.exitMenu.PerformClick(); else Application.ExitThread(); };
                exit.Start();
                manager.Run();
            }
            // Exactly one tick shows that Run returned after the exit click, before the fallback
            // tick.
            Assert.Equal(1, ticks);
            Assert.False(DiningManager.notifyIcon.Visible);
        }
    }
}
