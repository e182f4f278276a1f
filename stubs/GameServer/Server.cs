// Stand-in for the game's web service (action clientWebData) and game server (one URL per request
// class): an HttpListener on 127.0.0.1 that answers from answers/<URL>.json, where "$now" is the time ("$now-N" N ms before)
// and "$request.<field>" a field of the request; a file {"$answerBy":"<field>","<value>":{...},...} answers
// the record named by that request field's value (a record may answer by another field the same way); a field named
// "<URL>.<field>" (here and in "$request.") is one of the last request sent to that URL since the last login; a test may set
// Answers[<URL>] in place of a file. It remembers the gameName each guid created its account with, as the name
// User/sync answers for that guid's login; it keeps no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_answers;
        private readonly Dictionary<string, string> m_createdGuids = new Dictionary<string, string>();
        private string m_loginGuid;
        private readonly Dictionary<string, JObject> m_lastRequests = new Dictionary<string, JObject>();

        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}/";

        public Server(int port, string answersFolder)
        {
            Port = port;
            m_answers = answersFolder;
            m_listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string answer;
                lock (m_createdGuids)
                {
                    answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), body);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                try
                {
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception) when (!m_listener.IsListening)
                {
                    // stopped while answering: the client is gone
                    return;
                }
            }
        }

        public string Answer(string url, string body)
        {
            JObject request = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            if ((string)request["action"] == "clientWebData")
            {
                JObject web = Load("clientWebData");
                foreach (JObject server in web["data"]["gameServerList"])
                {
                    server["url"] = Url;
                }
                return web.ToString();
            }

            JObject data = Load(url);
            if (data == null)
            {
                return new JObject { ["errno"] = 404, ["errmsg"] = "unknown url " + url, ["data"] = null }.ToString();
            }
            for (string answerBy = (string)data["$answerBy"]; answerBy != null; answerBy = (string)data["$answerBy"])
            {
                data = (JObject)data[(string)Field(request, answerBy) ?? ""] ?? new JObject();
            }
            m_lastRequests[url] = request;
            if (url == "account/create")
            {
                m_createdGuids[(string)request["guid"]] = (string)request["gameName"];
            }
            if (url == "account/login1")
            {
                m_lastRequests.Clear();
                m_loginGuid = (string)request["guid"];
            }
            if (url == "account/login1" && !m_createdGuids.ContainsKey((string)request["guid"]))
            {
                data["err"] = new JObject { ["errno"] = -1, ["msg"] = "no player" };
            }
            if (url == "User/sync" && m_loginGuid != null && m_createdGuids.TryGetValue(m_loginGuid, out string name) && name != null)
            {
                data["UserData"]["name"] = name;
            }
            foreach (JValue value in data.Descendants().OfType<JValue>().ToList())
            {
                string text = value.Value as string;
                if (text != null && text.StartsWith("$request."))
                {
                    value.Replace(Field(request, text.Substring("$request.".Length)) ?? JValue.CreateNull());
                }
            }
            data["request"] = request;
            return new JObject { ["errno"] = 0, ["errmsg"] = "", ["data"] = data }.ToString();
        }

        /// <summary>A field of the request, or of the last request sent to URL for a name "URL.field".</summary>
        private JToken Field(JObject request, string name)
        {
            int dot = name.LastIndexOf('.');
            if (name.IndexOf('/') < 0 || dot < 0)
            {
                return request[name];
            }
            m_lastRequests.TryGetValue(name.Substring(0, dot), out JObject last);
            return last?[name.Substring(dot + 1)];
        }

        /// <summary>Answers set while running (a test's server state), read in place of the file of the same URL.</summary>
        public System.Collections.Concurrent.ConcurrentDictionary<string, string> Answers { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        /// <summary>The answer file, with each "$now" replaced by the current time in milliseconds ("$now-N": N ms before).</summary>
        private JObject Load(string url)
        {
            string path = Path.Combine(m_answers, url + ".json");
            if (!Answers.TryGetValue(url, out string text) && !File.Exists(path))
            {
                return null;
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return JObject.Parse(Regex.Replace(text ?? File.ReadAllText(path), "\"\\$now(-[0-9]+)?\"",
                match => (now + (match.Groups[1].Success ? long.Parse(match.Groups[1].Value) : 0)).ToString()));
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = new Server(port, Path.Combine(AppContext.BaseDirectory, "answers")))
            {
                server.Start();
                Console.WriteLine($"Game server stand-in on {server.Url}; Ctrl+C to stop");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
