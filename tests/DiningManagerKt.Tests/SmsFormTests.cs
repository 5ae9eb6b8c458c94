/*
 * Drives the SMS form against a loopback TCP listener named through KTPC_PCX, and checks the phone
 * number key filter by reflection. Fill types into the three text boxes by control name, and Send
 * clicks the send button and returns the one dialog text it expects. The send test runs its steps
 * in order on one form: a send before LineJoin, then a short receiver after the join, then a
 * padded valid receiver, each with its own result.
 */
using AxKTPCBizLib;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DiningManagerKt.Tests
{
    /// <summary>SmsForm on the KT stand-in, joined to a call server of the test's.</summary>
    public class SmsFormTests
    {
        private static void Fill(SmsForm form, string caller, string receiver, string message)
        {
            form.Controls["txtCallerPhoneNo"].Text = caller;
            form.Controls["txtReceiverPhoneNo"].Text = receiver;
            form.Controls["txtMessage"].Text = message;
        }

        /// <summary>
        /// Assert.Single fails unless CloseDialogs yields exactly one entry for the click, so a
        /// send that shows no message, or two, fails here.
        /// </summary>
        private static string Send(SmsForm form)
        {
            return Assert.Single(Host.CloseDialogs(((Button)form.Controls["btnSendSms"]).PerformClick));
        }

        [Fact]
        public void SendReachesCallServerOnlyForValidReceiver()
        {
            var calls = new TcpListener(IPAddress.Loopback, Host.FreePort());
            calls.Start();
            Environment.SetEnvironmentVariable("KTPC_PCX", "localhost:" + ((IPEndPoint)calls.LocalEndpoint).Port);
            var bizX = new AxKTPCBizX();
            using (var form = new SmsForm(bizX))
            {
                form.Show();
                Fill(form, "0212345678", "01012345678", "hello");
                Assert.Contains("Error:500", Send(form));

                Assert.Equal(200, bizX.LineJoin("token"));
                // Accepted only after LineJoin returns 200, so this waits for the join's
                // connection.
                TcpClient line = calls.AcceptTcpClient();
                Fill(form, "0212345678", "123", "hello");
                Assert.Contains("Error:400", Send(form));

                // The spaces are expected to be trimmed: " 01012345678 " reaches the server line
                // as 01012345678.
                Fill(form, "0212345678", " 01012345678 ", "hello");
                Assert.Contains("메시지가 전송되었습니다.", Send(form));
                Assert.Equal("SMS 0212345678 01012345678 hello", Host.ReadLine(line));
            }
            calls.Stop();
        }

        [Fact]
        public void NumberBoxesTakeDigitsAndBackspaceOnly()
        {
            MethodInfo keyPress = typeof(SmsForm).GetMethod("phoneNo_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var form = new SmsForm(new AxKTPCBizX()))
            {
                // Each pair is a key and whether the handler must set Handled, keeping the key out
                // of the box.
                foreach (var (key, dropped) in new[] { ('a', true), ('-', true), ('7', false), ('\b', false) })
                {
                    var e = new KeyPressEventArgs(key);
                    keyPress.Invoke(form, new object[] { form.Controls["txtReceiverPhoneNo"], e });
                    Assert.Equal(dropped, e.Handled);
                }
            }
        }
    }
}
