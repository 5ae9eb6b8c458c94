/*
 * Builds the tray icon and its context menu, and sends each menu click to a single hidden
 * MainForm. Program-wide settings sit in public static fields so KTHttpClient can read the server
 * address and write the KT id and password straight into them. The MainForm is created only in the
 * constructor, so the set-up methods, Run and the static Login all need a DiningManager to exist
 * first. Run sets up the HTTP client, puts the menu in its logged-out state, optionally starts the
 * account lookup, and then blocks in the message loop.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DiningManagerKt
{
    /// <summary>
    /// 트레이 아이콘과 메뉴로 동작하는 매니저; 숨겨진 MainForm이 KTPC 컨트롤을 호스팅함
    /// </summary>
    public class DiningManager
    {
        /// <summary>
        /// Sent as the phone and storeNo query of the account lookup, by both the login menu and
        /// auto-login.
        /// </summary>
        public static string STORE_PHONE;
        public static string STORE_NO;

        public static string url;
        public static int port;
        public static string protocal;

        public static string AUTH_TOKEN;
        /// <summary>
        /// Passed unchanged to Login, ShowConfig, FindPassword and ShowHelp.
        /// </summary>
        public static int mode;
        public static bool IS_API_VALID = false;

        /// <summary>
        /// Filled by KTHttpClient.RefreshAccount from a 200 account reply just before it calls
        /// Login, which reads them.
        /// </summary>
        public static string ID;
        public static string PASSWORD;

        /// <summary>
        /// Static so that the static Login can reach it.
        /// </summary>
        private static MainForm mainForm;

        internal static MenuItem loginMenu;
        internal static MenuItem logoutMenu;
        internal static MenuItem smsMenu;
        internal static MenuItem exitMenu;
        internal static MenuItem configMenu;
        internal static MenuItem findPasswordMenu;
        internal static MenuItem helpMenu;

        internal static NotifyIcon notifyIcon;

        private bool autoLogin = false;

        public DiningManager()
        {
            mainForm = new MainForm();

            loginMenu = new MenuItem("로그인", (s, e) => mainForm.RefreshAccount(STORE_PHONE, STORE_NO));
            logoutMenu = new MenuItem("로그아웃", (s, e) =>
            {
                mainForm.Logout();
                SetMenuAfterLogout();
            });
            smsMenu = new MenuItem("문자전송", (s, e) => mainForm.SendSms());
            configMenu = new MenuItem("환경설정", (s, e) => mainForm.ShowConfig(mode, 0));
            findPasswordMenu = new MenuItem("비밀번호 찾기", (s, e) => mainForm.FindPassword(mode));
            helpMenu = new MenuItem("도움말", (s, e) => mainForm.ShowHelp(mode));
            // The icon is hidden before Application.Exit so it does not stay in the tray after the
            // message loop ends.
            exitMenu = new MenuItem("종료", (s, e) =>
            {
                mainForm.Logout();
                notifyIcon.Visible = false;
                Application.Exit();
            });

            notifyIcon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = "DiningManagerKt",
                ContextMenu = new ContextMenu(new MenuItem[] {
                    loginMenu, logoutMenu, smsMenu, configMenu, findPasswordMenu, helpMenu, exitMenu }),
                Visible = true
            };
        }

        public void SetMakeApi(string makeApi)
        {
            mainForm.SetMakeApi(makeApi);
        }

        public void SetHangupApi(string hangupApi)
        {
            mainForm.SetHangupApi(hangupApi);
        }

        public void SetKickOutOnLogin(bool isKickOutOnLogin)
        {
            mainForm.SetKickOutOnLogin(isKickOutOnLogin);
        }

        public void SetAutoLogin(bool autoLogin)
        {
            this.autoLogin = autoLogin;
        }

        /// <summary>
        /// 종료 메뉴를 누를 때까지 메시지 루프 실행
        /// </summary>
        public void Run()
        {
            mainForm.SetUpHttpClient();
            // Login is enabled while logout and SMS are disabled until SetMenuAfterLogin is
            // called.
            SetMenuAfterLogout();

            if (autoLogin)
            {
                mainForm.RefreshAccount(STORE_PHONE, STORE_NO);
            }

            // A message loop with no main form, so MainForm stays hidden. It returns when
            // Application.Exit is called, as the exit menu does.
            Application.Run();
        }

        /// <summary>
        /// 저장된 계정으로 KT 로그인, 성공하면 pcx 서버에 연결
        /// </summary>
        public static void Login()
        {
            // The line is joined only when the KT login returns 200. The join result is only
            // logged, and the menus are not changed here.
            if (mainForm.Login(mode, ID, PASSWORD) == 200)
            {
                KTHttpClient.Log(string.Format("LineJoin Result : {0}", mainForm.LineJoin()));
            }
        }

        public static void SetMenuAfterLogin()
        {
            loginMenu.Enabled = false;
            logoutMenu.Enabled = true;
            smsMenu.Enabled = true;
        }

        public static void SetMenuAfterLogout()
        {
            loginMenu.Enabled = true;
            logoutMenu.Enabled = false;
            smsMenu.Enabled = false;
        }
    }
}
