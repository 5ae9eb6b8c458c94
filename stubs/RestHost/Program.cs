// Stand-in for the store's REST server, which is not in this repo.
// mono RestHost.exe http://localhost:8080/ <dataFolder>
//   GET account?phone=&storeNo=  the account saved for that phone (404 when none)
//   POST account                 {"phone","id","password"} saved in <dataFolder>/accounts.json
//   GET update/<name>            the file <dataFolder>/update/<name> (404 when none)
//   POST <any other path>        "path body" printed and appended to <dataFolder>/calls.log
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestHost
{
    class Program
    {
        static void Main(string[] args)
        {
            string data = args[1];
            string accountsFile = Path.Combine(data, "accounts.json");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("RestHost on " + args[0]);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                string path = request.Url.AbsolutePath.TrimStart('/');
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                var accounts = File.Exists(accountsFile)
                    ? JsonConvert.DeserializeObject<Dictionary<string, JObject>>(File.ReadAllText(accountsFile))
                    : new Dictionary<string, JObject>();
                byte[] answer = new byte[0];
                int status = 200;

                if (request.HttpMethod == "GET" && path == "account")
                {
                    string phone = request.QueryString["phone"] ?? "";
                    if (accounts.TryGetValue(phone, out JObject account))
                        answer = Encoding.UTF8.GetBytes(account.ToString(Formatting.None));
                    else
                        status = 404;
                }
                else if (request.HttpMethod == "POST" && path == "account")
                {
                    JObject account = JObject.Parse(body);
                    accounts[account.Value<string>("phone")] = new JObject
                    {
                        ["id"] = account["id"],
                        ["password"] = account["password"]
                    };
                    File.WriteAllText(accountsFile, JsonConvert.SerializeObject(accounts, Formatting.Indented));
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("update/"))
                {
                    string file = Path.Combine(data, "update", Path.GetFileName(path));
                    if (File.Exists(file))
                        answer = File.ReadAllBytes(file);
                    else
                        status = 404;
                }
                else if (request.HttpMethod == "POST")
                {
                    File.AppendAllText(Path.Combine(data, "calls.log"), path + " " + body + Environment.NewLine);
                }
                else
                {
                    status = 404;
                }

                Console.WriteLine("{0} {1} {2} => {3}", request.HttpMethod, request.Url.PathAndQuery, body, status);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
