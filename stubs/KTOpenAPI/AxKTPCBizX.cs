// Stand-in for KT's PC Biz ActiveX control (telephony and sign-in), which can't be had here.
// Login accepts any non-empty id and password; LineJoin connects to a call server named by
// KTPC_PCX (host:port, default localhost:7070) that sends one line per event:
//   CID caller callee clSeq miSeq result | PHONE telnum telnumPrt | PASSWD newPassword
// and receives "SMS caller receiver message" for each SendSMS.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace AxKTPCBizLib
{
    public class AxKTPCBizX : Control, ISupportInitialize
    {
        public event _IKTPCBizXEvents_EventConnectEventHandler EventConnect;
        public event _IKTPCBizXEvents_EventCIDEventHandler EventCID;
        public event _IKTPCBizXEvents_EventLoginEventHandler EventLogin;
        public event _IKTPCBizXEvents_EventChangePasswdEventHandler EventChangePasswd;

        private readonly List<object> phones = new List<object>();
        private TcpClient line;
        private StreamWriter writer;
        private string recvPhone;

        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        public string GetApiVer()
        {
            return GetType().Assembly.GetName().Version.ToString();
        }

        public string GetApiPath()
        {
            return Path.GetDirectoryName(GetType().Assembly.Location);
        }

        public void SetApiMode(int nMode, int nOption) { }

        public int Login(int nMode, string sAuthToken, string sId, string sPasswd)
        {
            int result = string.IsNullOrEmpty(sId) || string.IsNullOrEmpty(sPasswd) ? 401 : 200;
            EventLogin?.Invoke(this, new _IKTPCBizXEvents_EventLoginEvent(result));
            return result;
        }

        public int LoginKickOut()
        {
            return 200;
        }

        public void Logout()
        {
            line?.Close();
            line = null;
        }

        public void PasswdExpiredExtend() { }

        public int LineJoin(string sAuthToken)
        {
            Logout();
            string[] server = (Environment.GetEnvironmentVariable("KTPC_PCX") ?? "localhost:7070").Split(':');
            int result = 200;
            try
            {
                line = new TcpClient(server[0], int.Parse(server[1]));
                writer = new StreamWriter(line.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                StreamReader reader = new StreamReader(line.GetStream(), Encoding.UTF8);
                SynchronizationContext ui = SynchronizationContext.Current ?? new SynchronizationContext();
                new Thread(() =>
                {
                    try
                    {
                        string text;
                        while ((text = reader.ReadLine()) != null)
                        {
                            string[] words = text.Trim().Split(' ');
                            ui.Post(_ => Receive(words), null);
                        }
                    }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }
            catch (SocketException)
            {
                line = null;
                result = 500;
            }
            EventConnect?.Invoke(this, new _IKTPCBizXEvents_EventConnectEvent(result));
            return result;
        }

        private void Receive(string[] words)
        {
            if (words[0] == "CID" && words.Length == 6)
            {
                EventCID?.Invoke(this, new _IKTPCBizXEvents_EventCIDEvent(words[1], words[2], words[3], words[4], words[5]));
            }
            else if (words[0] == "PHONE" && words.Length == 3)
            {
                phones.Add(new KTPCBizLib.KTDPhone { Telnum = words[1], TelnumPrt = words[2] });
            }
            else if (words[0] == "PASSWD" && words.Length == 2)
            {
                EventChangePasswd?.Invoke(this, new _IKTPCBizXEvents_EventChangePasswdEvent(words[1]));
            }
        }

        public object GetPhoneList()
        {
            return phones.ToArray();
        }

        public int SetRecvPhone(string sPhone)
        {
            if (!Regex.IsMatch(sPhone ?? "", @"^0\d{8,10}$"))
            {
                return 400;
            }
            recvPhone = sPhone;
            return 200;
        }

        public int SendSMS(string sCaller, string sTitle, string sMessage)
        {
            if (line == null)
            {
                return 500;
            }
            writer.WriteLine(string.Format("SMS {0} {1} {2}", sCaller, recvPhone, sMessage));
            return 200;
        }

        // KT's own screens
        public void ShowConfig(int nMode, int nStyle)
        {
            MessageBox.Show(string.Format("nMode={0}, nStyle={1}", nMode, nStyle), "KT 환경설정");
        }

        public void FindPasswdEx(int nServer)
        {
            MessageBox.Show(string.Format("nServer={0}", nServer), "KT 비밀번호 찾기");
        }

        public void HelpEx(int nServer)
        {
            MessageBox.Show(string.Format("nServer={0}", nServer), "KT 도움말");
        }
    }
}
