/*
 * Updates the program through two process hops. UpdateApp asks the REST server for a version
 * string. If it is newer than the running assembly, UpdateApp downloads the exe beside itself as
 * DiningManagerKt.new.exe, starts that copy with the patchUpdater argument, and exits. When
 * Program.IS_PATCH_UPDATER is set, UpdateUpdater waits for the other DiningManagerKt processes to
 * end, copies its own file over DiningManagerKt.exe and starts it. Otherwise it deletes a leftover
 * new exe. RestartWithDllReg registers KTOpenAPI.dll with regsvr32 and relaunches the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace DiningManagerKt
{
    /// <summary>
    /// REST 서버에서 새 버전을 받아 자신을 교체하는 업데이트
    /// </summary>
    public static class UpdaterOfSelf
    {
        private const string APP_EXE = "DiningManagerKt.exe";
        private const string NEW_EXE = "DiningManagerKt.new.exe";

        /// <summary>
        /// The folder of the running exe, so both exes and the DLL are found beside it whatever the
        /// working directory is.
        /// </summary>
        private static string ExeFolder
        {
            get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); }
        }

        /// <summary>
        /// 서버 버전이 더 높으면 새 실행파일을 받아 patchUpdater로 실행하고 종료
        /// </summary>
        public static void UpdateApp()
        {
            using (WebClient client = new WebClient())
            {
                client.BaseAddress = string.Format("{0}://{1}:{2}/",
                        DiningManager.protocal, DiningManager.url, DiningManager.port);

                string version;
                try
                {
                    // Any WebException, including a 404 when no version file exists, counts as no
                    // update.
                    version = client.DownloadString(Config.UPDATE_API + "version");
                }
                catch (WebException e)
                {
                    // 서버에 업데이트가 없음
                    KTHttpClient.Log("No update : " + e.Message);
                    return;
                }

                Version served = new Version(version.Trim());
                Version current = Assembly.GetEntryAssembly().GetName().Version;
                KTHttpClient.Log(string.Format("Version : {0}, served : {1}", current, served));
                if (served <= current)
                {
                    return;
                }

                string newExe = Path.Combine(ExeFolder, NEW_EXE);
                // The running exe is in use, so the download goes to a second file that later
                // copies itself over it.
                client.DownloadFile(Config.UPDATE_API + APP_EXE, newExe);
                KTHttpClient.Log("Downloaded " + newExe);
                StartAndExit(newExe, "patchUpdater");
            }
        }

        /// <summary>
        /// patchUpdater: 기존 프로그램 종료를 기다려 자신을 덮어쓰고 재실행;
        /// 아니면 남은 새 실행파일 삭제
        /// </summary>
        public static void UpdateUpdater()
        {
            string appExe = Path.Combine(ExeFolder, APP_EXE);
            string newExe = Path.Combine(ExeFolder, NEW_EXE);
            // In a normal start this only clears a new exe left over from a finished update.
            if (!Program.IS_PATCH_UPDATER)
            {
                if (File.Exists(newExe))
                {
                    File.Delete(newExe);
                }
                return;
            }

            int self = Process.GetCurrentProcess().Id;
            // Waits for the process that started this one, and any other instance with that name,
            // so the target file is no longer in use.
            foreach (Process other in Process.GetProcessesByName("DiningManagerKt").Where(p => p.Id != self))
            {
                other.WaitForExit();
            }

            // The new exe stays on disk and is deleted by the next normal start through the branch
            // above.
            File.Copy(Assembly.GetEntryAssembly().Location, appExe, true);
            StartAndExit(appExe, "");
        }

        /// <summary>
        /// KTOpenAPI.dll 등록(regsvr32) 후 프로그램 재실행
        /// </summary>
        public static void RestartWithDllReg()
        {
            ProcessStartInfo regsvr = new ProcessStartInfo("regsvr32",
                    string.Format("/s \"{0}\"", Path.Combine(ExeFolder, "KTOpenAPI.dll")));
            // Without admin rights, the runas verb asks the shell for elevation.
            if (!Program.IsAdministrator())
            {
                regsvr.Verb = "runas";
            }
            // Waits so that the DLL is registered before the relaunch.
            Process.Start(regsvr).WaitForExit();

            StartAndExit(Assembly.GetEntryAssembly().Location, "");
        }

        private static void StartAndExit(string exe, string arguments)
        {
            // Exits with code 0 right after the start without waiting for the child;
            // UpdateUpdater's wait depends on this exit.
            Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false });
            Environment.Exit(0);
        }
    }
}
