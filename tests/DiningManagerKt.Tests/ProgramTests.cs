/*
 * End-to-end tests that start the built DiningManagerKt.exe under Mono, against a fake REST host
 * and a plain TCP listener that plays the call server the KT stub joins. They check the login path
 * from account lookup to line join, and call and password events becoming REST posts. They also
 * cover a config missing a key, an account lookup answered with 404, and a self-update that
 * replaces the exe and restarts it. Each test waits on recorded requests or stdout through
 * Host.Next and kills the processes it started.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace DiningManagerKt.Tests
{
    /// <summary>The built program started as a process, with its REST host and call server.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// The program exe placed next to the test assembly by the build.
        /// </summary>
        private static readonly string Exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DiningManagerKt.exe");

        /// <summary>
        /// Every account lookup gets id kt01 and password pw, and every POST gets 200 with no body.
        /// Anything else gets 404, so the update check finds no update.
        /// </summary>
        private static (int, byte[]) Answer(string request)
        {
            if (request.StartsWith("GET /account?"))
                return (200, Encoding.UTF8.GetBytes("{\"id\": \"kt01\", \"password\": \"pw\"}"));
            return (request.StartsWith("POST") ? 200 : 404, new byte[0]);
        }

        [Fact]
        public void StartLogsInThenReportsCallsAndSavesChangedPassword()
        {
            // The listener is started first so its port can be handed to the program through
            // KTPC_PCX before it connects.
            var calls = new TcpListener(IPAddress.Loopback, Host.FreePort());
            calls.Start();
            var log = new BlockingCollection<string>();
            using (var rest = new RestHost(Answer))
            using (var program = Host.Start(Exe, Host.Config(rest.Port, true), ((IPEndPoint)calls.LocalEndpoint).Port, log))
            {
                try
                {
                    // Auto-login is on, so the account query with the user file's phone and store
                    // comes first.
                    Host.Next(rest.Requests, r => r.StartsWith("GET /account?phone=0212345678&storeNo=1001"));
                    // This connection is the stub's LineJoin, which happens only after the KT
                    // login returned 200.
                    TcpClient line = calls.AcceptTcpClient();
                    Host.Next(log, l => l.Contains("Connection Status : 200"));

                    // PHONE only adds a line to the stub's phone list. The CID that follows has
                    // callee 0212345678, which the program reports as 15881234, that line's
                    // TelnumPrt.
                    Host.Send(line, "PHONE 0212345678 15881234");
                    // Result 201 is expected to be posted to call/make.
                    Host.Send(line, "CID 01011112222 0212345678 7 8 201");
                    string make = Host.Next(rest.Requests, r => r.StartsWith("POST"));
                    Assert.StartsWith("POST /call/make ", make);
                    Assert.Contains("\"caller\":\"01011112222\",\"callee\":\"15881234\",\"clSeq\":\"7\",\"miSeq\":\"8\",\"result\":\"201\"", make);
                    Host.Next(log, l => l.Contains("TelNum:0212345678, TelnumPrt:15881234"));

                    // The same call with result 202 is expected to be posted to call/hangup.
                    Host.Send(line, "CID 01011112222 0212345678 7 9 202");
                    Assert.StartsWith("POST /call/hangup ", Host.Next(rest.Requests, r => r.StartsWith("POST")));

                    // The new password is expected to be saved with the looked-up id kt01 and the
                    // user file's phone.
                    Host.Send(line, "PASSWD newpw");
                    Assert.Equal("POST /account {\"phone\":\"0212345678\",\"id\":\"kt01\",\"password\":\"newpw\"}",
                        Host.Next(rest.Requests, r => r.StartsWith("POST")));
                    // Blocks with no timeout until the program joins the line again after the
                    // password change.
                    calls.AcceptTcpClient();
                }
                finally
                {
                    // The program has no other way to stop here.
                    program.Kill();
                    calls.Stop();
                }
            }
        }

        [Fact]
        public void StartWithMissingKeyLogsErrorAndExitsWithZero()
        {
            var log = new BlockingCollection<string>();
            // The config has its debug entry removed, and both ports are free ones that nothing
            // listens on.
            using (var program = Host.Start(Exe, Host.Config(Host.FreePort(), true, "debug"), Host.FreePort(), log))
            {
                // WaitForExit with a timeout can return before redirected output has been fully
                // read. The call without arguments waits for that too, so the log check sees every
                // line.
                Assert.True(program.WaitForExit(30000));
                program.WaitForExit();
                Assert.Equal(0, program.ExitCode);
                Assert.Contains(log, l => l.Contains("ERROR Program"));
            }
        }

        [Fact]
        public void AccountNotFoundMeansNoLogin()
        {
            var calls = new TcpListener(IPAddress.Loopback, Host.FreePort());
            calls.Start();
            var log = new BlockingCollection<string>();
            using (var rest = new RestHost(r => (404, new byte[0])))
            using (var program = Host.Start(Exe, Host.Config(rest.Port, true), ((IPEndPoint)calls.LocalEndpoint).Port, log))
            {
                try
                {
                    // Every request gets 404, so the program's log shows the failed lookup.
                    Host.Next(log, l => l.Contains("GET account?phone=0212345678&storeNo=1001 => 404"));
                    // Polls for one second; no pending connection means LineJoin never ran.
                    Assert.False(calls.Server.Poll(1000000, SelectMode.SelectRead));
                    Assert.DoesNotContain(log, l => l.Contains("Trying Login"));
                }
                finally
                {
                    program.Kill();
                    calls.Stop();
                }
            }
        }

        [Fact]
        public void NewerVersionIsDownloadedAndInstalledOverTheProgram()
        {
            // Works on a copy in a temp folder because the update overwrites the exe that runs.
            string folder = Host.TempFolder();
            string built = Path.GetDirectoryName(Exe);
            foreach (string file in new[] { "DiningManagerKt.exe", "DiningManagerKt.exe.config", "KTOpenAPI.dll", "log4net.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(built, file), Path.Combine(folder, file));
            string exe = Path.Combine(folder, "DiningManagerKt.exe");
            // The copy's write time, kept to show later that the file was replaced.
            var written = File.GetLastWriteTimeUtc(exe);
            int versions = 0;
            var log = new BlockingCollection<string>();
            using (var rest = new RestHost(r =>
                r.StartsWith("GET /update/version") ? (200, Encoding.UTF8.GetBytes(versions++ == 0 ? "9.9.9.9" : "1.0.0.0"))
                : r.StartsWith("GET /update/DiningManagerKt.exe") ? (200, File.ReadAllBytes(Exe)) : (404, new byte[0])))
            using (var program = Host.Start(exe, Host.Config(rest.Port, false), Host.FreePort(), log))
            {
                Assert.Equal("GET /update/version ", Host.Next(rest.Requests, r => true));
                Assert.Equal("GET /update/DiningManagerKt.exe ", Host.Next(rest.Requests, r => true));
                // The first process exits after starting the patch updater, which waits for that
                // exit.
                Assert.True(program.WaitForExit(30000));
                // the restarted program: same version served, nothing downloaded
                Assert.Equal("GET /update/version ", Host.Next(rest.Requests, r => true));
                Assert.NotEqual(written, File.GetLastWriteTimeUtc(exe));
                // Two seconds with no further request show that the restarted copy downloaded
                // nothing.
                Assert.False(rest.Requests.TryTake(out string more, 2000), more);
                // The restarted program's normal start is expected to delete the new exe that the
                // patch updater left behind.
                Assert.False(File.Exists(Path.Combine(folder, "DiningManagerKt.new.exe")));
                // Finds the restarted copy by the exe path in its /proc command line, which exists
                // only on Linux.
                foreach (var restarted in System.Diagnostics.Process.GetProcesses().Where(p => CommandLine(p.Id).Contains(exe)))
                    restarted.Kill();
            }
        }

        private static string CommandLine(int pid)
        {
            // A process that has already ended gives an IOException and an empty string.
            try { return File.ReadAllText("/proc/" + pid + "/cmdline"); }
            catch (IOException) { return ""; }
        }
    }
}
