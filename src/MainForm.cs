/*
 * Wraps the ActiveX control axKTPCBizX1 in a form and exposes its login, line, configuration, SMS
 * and account operations as public methods for the rest of the program. The constructor reads the
 * version of KTOpenAPI.dll in the control's API folder. If the version is new enough, it marks the
 * API as usable; if not, it asks for a restart through UpdaterOfSelf. Control events flow back the
 * other way. Caller-ID events become Call objects posted through KTHttpClient, login events switch
 * DiningManager's menus, and password changes are saved remotely before logging in again.
 * SetUpHttpClient and the endpoint setters need to run before a caller-ID event arrives, because
 * that handler uses httpClient, makeApi and hangupApi directly.
 */
using AxKTPCBizLib;
using log4net;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace DiningManagerKt
{
    public class MainForm : System.Windows.Forms.Form
    {
        private static readonly ILog log = LogManager.GetLogger("MainForm");

        /// <summary>
        /// Created by SetUpHttpClient. RefreshAccount creates it on demand, but the caller-ID and
        /// password-change handlers use it as it stands.
        /// </summary>
        private KTHttpClient httpClient;

        /// <summary>
        /// Endpoint passed to KTHttpClient when a caller-ID event carries result "201"; hangupApi
        /// is used for every other result.
        /// </summary>
        private string makeApi;
        private string hangupApi;
        private string cpAuthKey;

        /// <summary>
        /// When true, Login calls LoginKickOut after a 301 result, before it shows the
        /// already-logged-in message.
        /// </summary>
        private bool isKickOutOnLogin = false;

        /// <summary>
        /// Kept between calls so SendSms reuses one dialog until that dialog is disposed.
        /// </summary>
        private SmsForm smsForm;

        private AxKTPCBizX axKTPCBizX1;

        private System.ComponentModel.IContainer components = null;

        [DllImport("oleaut32.dll", EntryPoint = "LoadTypeLib", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern IntPtr LoadTypeLib(string fileName, out ITypeLib typeLib);

        public MainForm()
        {
            // Must run first, because it creates axKTPCBizX1, which the following lines query.
            InitializeComponent();
            string apiVer = axKTPCBizX1.GetApiVer();
            KTHttpClient.Log(apiVer);

            // 파싱하여 적용함
            String apiPath = axKTPCBizX1.GetApiPath();
            try
            {
                string fileName = apiPath + Path.DirectorySeparatorChar + "KTOpenAPI.dll";
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                // ProductVersion is parsed with Version, so a missing or non-numeric string throws
                // and lands in the catch below.
                Version DllVersion = new Version(fvi.ProductVersion);
                // Versions compare component by component, so 1.2.10 counts as newer than 1.2.9.
                // Anything below Config.CALL_API_DLL_VERSION takes the restart path.
                if (DllVersion < Config.CALL_API_DLL_VERSION)
                {
                    // Shared with Login, which calls PasswdExpiredExtend only when this flag is
                    // true.
                    DiningManager.IS_API_VALID = false;
                    DialogResult result =
                    MessageBox.Show("프로그램이 변경되어 다시 시작합니다",
                            "정보", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (result == DialogResult.OK)
                    {
                        UpdaterOfSelf.RestartWithDllReg();
                    }
                } else
                {
                    DiningManager.IS_API_VALID = true;
                    axKTPCBizX1.SetApiMode(8, 1);
                }
            } catch (Exception e)
            {
                // Any failure while locating or parsing the DLL version logs the message and ends
                // the process with exit code 0.
                KTHttpClient.Log(e.Message);
                System.Environment.Exit(0);
            }

            
           

            
        }

        /// <summary>
        /// 통신을 위한 httpclient 생성
        /// 수신 후 전송을 위한 api 호출 체계 셋업
        /// </summary>
        public void SetUpHttpClient()
        {
            // Replaces any existing client. The log line reports DiningManager.url and port, which
            // are set from config.xml at startup.
            httpClient = new KTHttpClient();
            KTHttpClient.Log(
                    string.Format("Host => {0}:{1}", DiningManager.url, DiningManager.port));
        }

        public void SetMakeApi(string makeApi)
        {
            this.makeApi = makeApi;
        }

        public void SetHangupApi(string hangupApi)
        {
            this.hangupApi = hangupApi;
        }

        public void SetCpAuthKey(string cpAuthKey)
        {
            this.cpAuthKey = cpAuthKey;
        }

        public void SetKickOutOnLogin(bool isKickOutOnLogin)
        {
            this.isKickOutOnLogin = isKickOutOnLogin;
        }

        /// <summary>
        /// Returns the control's raw result code unchanged. Only 301 and 411 get extra handling
        /// here.
        /// </summary>
        public int Login(int mode, string id, string password)
        {
            KTHttpClient.Log(string.Format("Trying Login : {0}", id));
            int loginResult = axKTPCBizX1.Login(mode, DiningManager.AUTH_TOKEN, id, password);
            KTHttpClient.Log(string.Format("Login Result : {0}", loginResult));

            // For 301, LoginKickOut runs only if isKickOutOnLogin is set, and the message box is
            // shown in either case. The 301 is still returned to the caller.
            if (loginResult == 301)
            {
                KTHttpClient.Log(string.Format("Force logout from logged in where other location"));

                if (isKickOutOnLogin)
                {
                    LoginKickOut();
                }

                if (MessageBox.Show("이미 로그인된 상태입니다. \n조치후 프로그램을 다시 실행하십시오.",
                                        "", MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
                {
                }
            } else if (loginResult == 411)
            {
                // For 411, PasswdExpiredExtend is called only when the constructor found a DLL at
                // or above the required version.
                if (DiningManager.IS_API_VALID)
                {
                    axKTPCBizX1.PasswdExpiredExtend ();
                }
            }
            else
            {

            }

            return loginResult;
        }

        public void Logout()
        {
            KTHttpClient.Log("logout");
            axKTPCBizX1.Logout();
        }

        /// <summary>
        /// 로그인시 상대방의 Login을 강제 종료하는 메서드
        /// </summary>
        /// <returns></returns>
        public int LoginKickOut()
        {
            KTHttpClient.Log("Trying LoginKickOut...");
            // Returns the control's status code as is; Login does not use this value.
            int loginStatus = axKTPCBizX1.LoginKickOut();

            return loginStatus;
        }

        /// <summary>
        /// pcx서버에 소켓 연결을 하는 메서드
        /// </summary>
        /// <returns></returns>
        public int LineJoin()
        {
            // Uses the same DiningManager.AUTH_TOKEN that Login passes to the control.
            return axKTPCBizX1.LineJoin(DiningManager.AUTH_TOKEN);
        }

        /// <summary>
        /// ktpc 환경설정 화면 호출 메서드
        /// </summary>
        /// <param name="nMode"></param>
        /// <param name="nStyle"></param>
        public void ShowConfig(int nMode, int nStyle)
        {
            axKTPCBizX1.ShowConfig(nMode, nStyle);
        }

        /// <summary>
        /// ktpc 비밀번호 찾기 화면 호출 메서드
        /// </summary>
        /// <param name="nServer"></param>
        public void FindPassword(int nServer)
        {
            axKTPCBizX1.FindPasswdEx(nServer);
        }

        /// <summary>
        /// ktpc 도움말 화면 호출 메서드
        /// </summary>
        /// <param name="nServer"></param>
        public void ShowHelp(int nServer)
        {
            axKTPCBizX1.HelpEx(nServer);
        }

        public void SendSms()
        {
            // A new SmsForm is built only when none exists or the previous one was disposed.
            // Otherwise the same instance is shown again, with whatever text it still holds.
            if (smsForm == null || smsForm.IsDisposed)
            {
                smsForm = new SmsForm(axKTPCBizX1);
            }

            smsForm.ShowDialog();
        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await and gives back no task to
        /// wait on. The HTTP client is created first if needed.
        /// </summary>
        public async void RefreshAccount(string phoneNo, string storeNo)
        {
            if (httpClient == null)
            {
                SetUpHttpClient();
            }

            await httpClient.RefreshAccount(phoneNo, storeNo);
        }

        private void axKTPCBizX1_EventConnect(object sender, _IKTPCBizXEvents_EventConnectEvent e)
        {
            KTHttpClient.Log(
                    string.Format("Connection Status : {0}", e.nResult));
        }

        private void axKTPCBizX1_EventCID(object sender, _IKTPCBizXEvents_EventCIDEvent e)
        {
            // Starts from the callee the event reports; the loop below may replace it.
            string callee = e.sCallee;

            // GetPhoneList yields COM objects as object[], and each element is cast to KTDPhone.
            object[] phones = axKTPCBizX1.GetPhoneList() as object[];

            foreach (var data in phones)
            {
                var item = data as KTPCBizLib.KTDPhone;
                KTHttpClient.Log(
                     string.Format("TelNum:{0}, TelnumPrt:{1}",
                     item.Telnum, item.TelnumPrt)
                 );
            }

            // Takes the first phone whose TelnumPrt differs from its Telnum and uses that
            // TelnumPrt as the callee. If every phone has equal values, e.sCallee stays. For
            // example, phones (A, A) and (B, C) give callee C.
            foreach (var data in phones)
            {
                var item = data as KTPCBizLib.KTDPhone;
                if (item.Telnum != item.TelnumPrt)
                {
                    callee = item.TelnumPrt;
                    break;
                }
            }



            // Logs both the reported callee and the chosen one, separated by a colon.
            KTHttpClient.Log(
                    string.Format("Caller/Callee/CISSeqno/MiSeqno/Result : {0}, {1}:{2}, {3}, {4}, {5} : ",
                        e.sCaller, e.sCallee, callee, e.sClSeqno, e.sMiSeqno, e.sResult));

            Call call = new Call
            {
                caller = e.sCaller,
                callee = callee,
                clSeq = e.sClSeqno,
                miSeq = e.sMiSeqno,
                result = e.sResult
            };

            // Only the exact string "201" goes to makeApi; any other result goes to hangupApi. The
            // returned tasks are not awaited, so the handler returns right away.
            if (e.sResult.Equals("201"))
            {
                httpClient.MakeCallAsync(makeApi, call);
            } else
            {
                httpClient.HangUpCallAsync(hangupApi, call);
            }
            
        }

        private void axKTPCBizX1_EventLogin(object sender, _IKTPCBizXEvents_EventLoginEvent e)
        {
            // Result 200 switches DiningManager to the logged-in menu; every other result switches
            // it to the logged-out menu.
            if (e.nResult == 200)
            {
                DiningManager.SetMenuAfterLogin();
            }
            else 
            {
                DiningManager.SetMenuAfterLogout();
            }
        }

        private async void axKTPCBizX1_EventChangePasswd(object sender, _IKTPCBizXEvents_EventChangePasswdEvent e)
        {
            KTHttpClient.Log("Password changed");

            // The new password is stored in DiningManager before the remote save.
            // DiningManager.Login runs only after SaveAccount completes.
            DiningManager.PASSWORD = e.sPasswd;
            await httpClient.SaveAccount(
                                DiningManager.STORE_PHONE, 
                                DiningManager.ID,
                                e.sPasswd
                    );

            DiningManager.Login();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control's events are wired here, so they reach this form only after this method
        /// runs. The control's saved state is restored from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.axKTPCBizX1 = new AxKTPCBizX();
            ((System.ComponentModel.ISupportInitialize)(this.axKTPCBizX1)).BeginInit();
            this.SuspendLayout();
            // 
            // axKTPCBizX1
            // 
            this.axKTPCBizX1.Enabled = true;
            this.axKTPCBizX1.Location = new System.Drawing.Point(118, 34);
            this.axKTPCBizX1.Name = "axKTPCBizX1";
            this.axKTPCBizX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axKTPCBizX1.OcxState")));
            this.axKTPCBizX1.Size = new System.Drawing.Size(192, 192);
            this.axKTPCBizX1.TabIndex = 0;
            this.axKTPCBizX1.EventConnect += new _IKTPCBizXEvents_EventConnectEventHandler(this.axKTPCBizX1_EventConnect);
            this.axKTPCBizX1.EventCID += new _IKTPCBizXEvents_EventCIDEventHandler(this.axKTPCBizX1_EventCID);
            this.axKTPCBizX1.EventLogin += new _IKTPCBizXEvents_EventLoginEventHandler(this.axKTPCBizX1_EventLogin);
            this.axKTPCBizX1.EventChangePasswd += new _IKTPCBizXEvents_EventChangePasswdEventHandler(this.axKTPCBizX1_EventChangePasswd);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(661, 369);
            this.Controls.Add(this.axKTPCBizX1);
            this.Name = "MainForm";
            this.Text = "MainForm";
            ((System.ComponentModel.ISupportInitialize)(this.axKTPCBizX1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
