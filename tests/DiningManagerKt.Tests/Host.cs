/*
 * Test helpers that set up everything around the built program. They provide a free loopback port,
 * a throwaway config folder given to the program as XDG_CONFIG_HOME, and the exe run under Mono
 * with KTPC_PCX aimed at a test call server. An HTTP host records every request in a
 * BlockingCollection. Tests read those collections and the program's stdout with Next, which waits
 * up to Wait for a matching item, and talk over the call-server socket with Send and ReadLine.
 * CloseDialogs runs an action while a WinForms timer closes modal dialogs and collects their text.
 * Parallel test runs are turned off for the assembly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiningManagerKt.Tests
{
    /// <summary>
    /// Test helpers: a REST host and a call server on localhost, a temporary config, the built
    /// program as a process, and a closer for the dialogs a call opens.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// The upper bound for Next and for the socket reads in ReadLine.
        /// </summary>
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public static int FreePort()
        {
            // Port 0 lets the OS choose. The listener is stopped before returning, so the port is
            // only likely to stay free until something else binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string TempFolder()
        {
            // A GUID in N format gives each call a unique folder; the folders are not removed.
            string dir = Path.Combine(Path.GetTempPath(), "dmkt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>ApplicationData (XDG_CONFIG_HOME) with the shipped config.xml, set for the test, and a user file.</summary>
        public static string Config(int restPort, bool autoLogin, string dropKey = null)
        {
            // The program's folder is DiningManagerKt under the returned parent, and Start sets
            // that parent as XDG_CONFIG_HOME.
            string dir = Path.Combine(TempFolder(), "DiningManagerKt");
            Directory.CreateDirectory(dir);
            var config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
            // Both keys must exist in the shipped config.xml; otherwise SelectSingleNode returns
            // null and this line throws.
            config.SelectSingleNode("//add[@key='port']/@value").Value = restPort.ToString();
            config.SelectSingleNode("//add[@key='autoLogin']/@value").Value = autoLogin.ToString();
            // A null dropKey matches no ordinary key, so nothing is removed. A given key, such as
            // "debug" in the missing-key test, removes that entry.
            XmlNode dropped = config.SelectSingleNode("//add[@key='" + dropKey + "']");
            dropped?.ParentNode.RemoveChild(dropped);
            config.Save(Path.Combine(dir, "config.xml"));
            // The user file supplies the phone and store number that tests expect in the account
            // query: 0212345678 and 1001.
            File.WriteAllText(Path.Combine(dir, "user"), "{\"code\": \"0212345678\", \"no\": \"1001\"}");
            return Path.GetDirectoryName(dir);
        }

        /// <summary>The built DiningManagerKt.exe run under Mono; its log lines are collected.</summary>
        public static Process Start(string exe, string configHome, int callPort, BlockingCollection<string> log)
        {
            // The working directory is the exe's folder, so relative files beside the exe resolve.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
            // Points the KT stub's LineJoin at the test's call server.
            info.EnvironmentVariables["KTPC_PCX"] = "localhost:" + callPort;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = new Process { StartInfo = info };
            // Only stdout is collected; the null that marks the end of the stream is dropped.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) log.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            return process;
        }

        public static string Next(BlockingCollection<string> items, Func<string, bool> match)
        {
            var until = DateTime.Now + Wait;
            // Takes items until one matches, with the timeout shrinking to whatever is left of
            // Wait. Items that do not match are consumed and lost. For example, three other lines
            // before the match are removed. Once TryTake fails after the deadline, a
            // TimeoutException is thrown.
            while (items.TryTake(out string item, until - DateTime.Now > TimeSpan.Zero ? until - DateTime.Now : TimeSpan.Zero))
            {
                if (match(item))
                    return item;
            }
            throw new TimeoutException("not seen");
        }

        public static string ReadLine(TcpClient client)
        {
            client.ReceiveTimeout = (int)Wait.TotalMilliseconds;
            var bytes = new List<byte>();
            int b;
            // Stops at a newline, at the end of the stream (-1) or at a zero byte; the newline
            // itself is not kept.
            while ((b = client.GetStream().ReadByte()) > 0 && b != '\n')
                bytes.Add((byte)b);
            // Returns null only when the stream ended before any byte arrived; a receive timeout
            // throws IOException instead.
            return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
        }

        public static void Send(TcpClient client, string line)
        {
            // Adds '\n', the line end the stub's reader waits for.
            byte[] data = Encoding.UTF8.GetBytes(line + "\n");
            client.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>Runs action, closing every modal dialog it opens; returns the dialogs' texts.</summary>
        public static List<string> CloseDialogs(Action action)
        {
            var seen = new List<string>();
            // A WinForms timer ticks on the thread that pumps messages, so dialogs close only
            // while the action is pumping, for example inside a modal ShowDialog.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList takes a copy first because Close changes OpenForms during the loop.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // Mono's MessageBox is a form that keeps its text in private fields
                        seen.Add(string.Join(" ", dialog.GetType()
                            .GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(dialog)).Concat(new[] { dialog.Text })));
                        dialog.Close();
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }
    }

    /// <summary>A REST host on localhost: each request is queued as "METHOD path?query body".</summary>
    class RestHost : IDisposable
    {
        /// <summary>
        /// Each host takes its own free port when it is created.
        /// </summary>
        public readonly int Port = Host.FreePort();
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// answer maps the queued text to a status and a body, and it runs on the listener thread.
        /// </summary>
        public RestHost(Func<string, (int, byte[])> answer)
        {
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", Port));
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Method, path with query, and body are joined by spaces, so a request
                        // without a body ends in a space, as in "GET /update/version ".
                        string request = string.Format("{0} {1} {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery,
                            new StreamReader(context.Request.InputStream).ReadToEnd());
                        var (status, body) = answer(request);
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                        // The request is queued only after the response is closed, so a test that
                        // sees it knows the program already has the reply.
                        Requests.Add(request);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            // Closing the listener makes the blocked GetContext throw, and the thread's catch then
            // ends it quietly.
            listener.Close();
        }
    }
}
