/*
 * Talks to the store REST server over one HttpClient, whose base address is built from
 * DiningManager's protocol, host and port when the client is created. It also writes the program's
 * log through log4net. Call reports are sent as JSON POSTs run on the thread pool and waited for,
 * so the caller gets back either a finished response or null. RefreshAccount fetches the KT id and
 * password for a store, stores them in DiningManager's static fields and then calls
 * DiningManager.Login. SaveAccount posts a changed account back.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DiningManagerKt.Tests")]

namespace DiningManagerKt
{
    /// <summary>
    /// 매장 REST 서버와 통신하는 클라이언트, 프로그램 로그 출력
    /// </summary>
    public class KTHttpClient
    {
        /// <summary>
        /// The logger is named by the bare class name, and Log writes every message at Info level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(KTHttpClient).Name);

        private readonly HttpClient client;

        public static void Log(string message)
        {
            log.Info(message);
        }

        public KTHttpClient()
        {
            client = new HttpClient
            {
                BaseAddress = new Uri(string.Format("{0}://{1}:{2}/",
                        DiningManager.protocal, DiningManager.url, DiningManager.port))
            };
        }

        /// <summary>
        /// Both call reports take the same path; only the api string given by the caller differs.
        /// </summary>
        public HttpResponseMessage MakeCallAsync(string api, Call call)
        {
            return PostOnPool(api, call);
        }

        public HttpResponseMessage HangUpCallAsync(string api, Call call)
        {
            return PostOnPool(api, call);
        }

        /// <summary>
        /// UI 스레드에서 호출되므로 스레드풀에서 전송하고 기다림 (UI 컨텍스트 교착 방지)
        /// </summary>
        private HttpResponseMessage PostOnPool(string api, object body)
        {
            // The result is null when the POST threw.
            return Task.Run(() => Post(api, body)).Result;
        }

        private async Task<HttpResponseMessage> Post(string api, object body)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(api,
                        new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                // Every status code is logged and returned; a non-2xx reply is not treated as an
                // error here.
                Log(string.Format("POST {0} => {1}", api, (int)response.StatusCode));
                return response;
            }
            catch (Exception e)
            {
                Log(string.Format("POST {0} failed : {1}", api, e.Message));
                // A network or serialization failure gives null instead of an exception, so
                // callers must handle null.
                return null;
            }
        }

        /// <summary>
        /// REST 서버에서 매장 계정(id/password)을 받아 로그인
        /// </summary>
        public async Task RefreshAccount(string phoneNo, string storeNo)
        {
            // Both values are URL-encoded. For example, 0212345678 and 1001 give
            // account?phone=0212345678&storeNo=1001. A null value becomes an empty parameter.
            string api = string.Format("{0}?phone={1}&storeNo={2}",
                    Config.ACCOUNT_API, WebUtility.UrlEncode(phoneNo), WebUtility.UrlEncode(storeNo));
            try
            {
                HttpResponseMessage response = await client.GetAsync(api);
                // Any status other than 200, such as 404 for an unknown phone, is logged and ends
                // the attempt without a login.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Log(string.Format("GET {0} => {1}", api, (int)response.StatusCode));
                    return;
                }

                JObject account = JObject.Parse(await response.Content.ReadAsStringAsync());
                // A missing field gives null rather than an error.
                DiningManager.ID = account.Value<string>("id");
                DiningManager.PASSWORD = account.Value<string>("password");
            }
            catch (Exception e)
            {
                Log(string.Format("GET {0} failed : {1}", api, e.Message));
                return;
            }

            // Reached only after both fields were read from a 200 reply.
            DiningManager.Login();
        }

        /// <summary>
        /// 변경된 계정을 REST 서버에 저장
        /// </summary>
        public async Task SaveAccount(string phoneNo, string id, string password)
        {
            // The POST result, including null on failure, is ignored, so only the log shows the
            // outcome. Example body: {"phone":"0212345678","id":"kt01","password":"newpw"}.
            await Post(Config.ACCOUNT_API, new { phone = phoneNo, id, password });
        }
    }
}
