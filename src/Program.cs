/*
 * Starts the application. It reads the saved store code and number, enforces a single running
 * instance unless started with patchUpdater, waits up to about ten seconds for a network, and
 * starts a background connectivity monitor. It then creates the DiningManager and loads config.xml
 * from the user's application data folder to fill DiningManager's static host, endpoint and login
 * settings. Finally it checks for updates, but only if the network came up, and hands control to
 * manager.Run. Public static fields such as NETWORK_FAIL_COUNT, CONFIG_DOC and CONFIG_PATH keep
 * this state readable after Main sets it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using log4net;
using System.Security.Principal;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DiningManagerKt
{
    class Program
    {
        /// <summary>
        /// Created in Main before the configuration is read, because the configuration step calls
        /// its setters.
        /// </summary>
        public static DiningManager manager;
        private static readonly ILog log = LogManager.GetLogger(typeof(Program).Name);
        /// <summary>
        /// Set when the first argument is patchUpdater; the single-instance check is skipped in
        /// that case.
        /// </summary>
        public static bool IS_PATCH_UPDATER = false;

        /// <summary>
        /// Written only by the background monitor, which resets it to 0 on a successful request and
        /// increments it on each failure.
        /// </summary>
        public static int NETWORK_FAIL_COUNT = 0;

        public static XmlDocument CONFIG_DOC;

        public static string CONFIG_PATH;


        /// <summary>
        /// C# Console Application Program Main 함수
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {

            // The file named user holds JSON. Only its code and no properties are read, into
            // STORE_PHONE and STORE_NO, and Value<string> yields null for a missing property.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                Path.DirectorySeparatorChar +
                                "DiningManagerKt" +
                                Path.DirectorySeparatorChar +
                                "user";
            if (File.Exists(path))
            {
                JObject jobj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path));


                DiningManager.STORE_PHONE = jobj.Value<string>("code");
                DiningManager.STORE_NO = jobj.Value<string>("no");

            }

            if (args.Length > 0 && args[0] == "patchUpdater")
            {
                IS_PATCH_UPDATER = true;
                log.Info("Install New version of Updater");
            }
            else
            {
                // The result includes this process, so more than one match means another copy is
                // running. For example, two instances give Length 2, and this one quits.
                Process[] pname = Process.GetProcessesByName("DiningManagerKt");
                if (pname.Length > 1)
                {
                    MessageBox.Show("DiningManagerKt already executed...", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                    return;
                }
            }

            // Polls every 500 ms. After 21 failed checks (about 10.5 s) it stops waiting, and
            // tryCount 21 later skips the update check.
            int tryCount = 0;
            while (!NetworkInterface.GetIsNetworkAvailable())
            {
                Thread.Sleep(500);
                tryCount++;
                if (tryCount > 20)
                {
                    KTHttpClient.Log("Network is not available... Update Canceled...");
                    break;
                }
            }

            // Runs forever on a pool thread. Every 10 s it opens the check address, and any
            // exception counts as a failure.
            Task.Factory.StartNew(new Action(delegate
            {
                while (true)
                {
                    Thread.Sleep(1000 * 10);
                    try
                    {
                        using (var client = new WebClient())
                        using (client.OpenRead("http://www.connectivity-check.example"))
                        {
                            NETWORK_FAIL_COUNT = 0;
                        }
                    }
                    catch
                    {
                        NETWORK_FAIL_COUNT++;
                        // The warning appears on the 11th consecutive failure, about 110 s. The
                        // message box blocks this loop, so no checks run until it closes, and the
                        // count is cleared only when OK is returned.
                        if (NETWORK_FAIL_COUNT > 10)
                        {
                            DialogResult result =
                            MessageBox.Show("네트워크가 원할하지 않습니다.\n연결상태를 확인하십시오",
                                    "심각", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            if (result == DialogResult.OK)
                            {
                                NETWORK_FAIL_COUNT = 0;
                            }
                        }
                    }
                }
            }));

            //===================KT초기화 작업

            manager = new DiningManager();

            #region KTPC 초기화
            try
            {
                // Every setting below is required. A missing node or attribute throws, is logged,
                // and ends the process with exit code 0.
                CONFIG_DOC = new XmlDocument();
                CONFIG_PATH =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                Path.DirectorySeparatorChar +
                "DiningManagerKt\\config.xml";
                CONFIG_DOC.Load(CONFIG_PATH);

                XmlNode restHostSection = CONFIG_DOC.SelectSingleNode("/configuration/restHostSection");
                bool secured = 
                    Convert.ToBoolean(restHostSection.SelectSingleNode("./add[@key='secured']").Attributes["value"].Value);
                string hostIp = restHostSection.SelectSingleNode("./add[@key='url']").Attributes["value"].Value;
                int port = Convert.ToInt32(
                                        restHostSection.SelectSingleNode("./add[@key='port']").Attributes["value"].Value);
                DiningManager.url = hostIp;
                DiningManager.port = port;
                // The secured flag picks the scheme; for example, value true gives https.
                DiningManager.protocal = secured ? "https" : "http";

                XmlNode restApiSection = CONFIG_DOC.SelectSingleNode("/configuration/restApiSection");
                string makeApi = restApiSection.SelectSingleNode("./add[@key='make']").Attributes["value"].Value;
                string hangupApi = restApiSection.SelectSingleNode("./add[@key='hangup']").Attributes["value"].Value;

                manager.SetMakeApi(makeApi);
                manager.SetHangupApi(hangupApi);

                XmlNode ktAuthSection = CONFIG_DOC.SelectSingleNode("/configuration/ktAuthSection");

                String authToken = ktAuthSection.SelectSingleNode("./add[@key='authToken']").Attributes["value"].Value;


                DiningManager.AUTH_TOKEN = authToken;

                bool kickout =
                    Convert.ToBoolean(ktAuthSection.SelectSingleNode("./add[@key='kickout']").Attributes["value"].Value);

                bool autoLogin =
                    Convert.ToBoolean(ktAuthSection.SelectSingleNode("./add[@key='autoLogin']").Attributes["value"].Value);

                // A debug value of true maps to mode 0, and false maps to mode 1.
                DiningManager.mode = 
                    Convert.ToBoolean(ktAuthSection.SelectSingleNode("./add[@key='debug']").Attributes["value"].Value) ? 0 : 1;

                manager.SetKickOutOnLogin(kickout);

                manager.SetAutoLogin(autoLogin);



            }
            catch (Exception e)
            {
                log.Error(e.Message);
                System.Environment.Exit(0);
            }
            #endregion

            // Updates are checked only if the network wait did not give up: once now, then once
            // more after 3*60*60*1000 = 10,800,000 ms (three hours) on a background task.
            if (tryCount <= 20)
            {
                CheckUpdate();

                Task.Factory.StartNew(new Action(delegate
                {
                    Thread.Sleep(3 * 60 * 60 * 1000);
                    CheckUpdate();
                }));
            }

            manager.Run();
        }

        private static void OnErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            

        }

        private static void OnOutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            
        }

        /// <summary>
        /// Returns whether the current Windows identity is in the built-in Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static void CheckUpdate()
        {
            try
            {
                KTHttpClient.Log("Checking for DiningManagerKt update");

                // UpdateUpdater runs before UpdateApp, so if it throws, UpdateApp is skipped.
                // Either exception is logged with its stack trace and does not reach Main.
                UpdaterOfSelf.UpdateUpdater();
                UpdaterOfSelf.UpdateApp();
            }
            catch (Exception e)
            {
                log.Error(e.Message + ":" + e.StackTrace);
            }
        }

        public static void LoadConfig()
        {
         
        }
    }
}
