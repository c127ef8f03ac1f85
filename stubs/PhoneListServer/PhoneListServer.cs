// Stand-in for the maker's phone-list service (POST appliance/pcconnect/phone/list with the form
// fields dataVersion and clientType): on 127.0.0.1 it answers from phonelist.json, with the list
// when its own version is at least the client's dataVersion (the version the client asks for next),
// with flag 0 and no list otherwise.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhoneListServer
{
    public static class Program
    {
        /// <summary>PhoneListServer.exe [prefix], e.g. http://127.0.0.1:8788/service/</summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8788/service/";
            JObject list = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phonelist.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("phone list on {0}, dataVersion {1}", prefix, list["dataVersion"]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                int.TryParse(HttpUtility.ParseQueryString(body)["dataVersion"], out int clientVersion);
                bool newer = clientVersion <= (int)list["dataVersion"];
                string reply = JsonConvert.SerializeObject(new { flag = newer ? 1 : 0, msg = newer ? "success" : "latest", ret = newer ? list : null });
                Console.WriteLine("{0} dataVersion={1} -> flag {2}", context.Request.Url.AbsolutePath, clientVersion, newer ? 1 : 0);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
