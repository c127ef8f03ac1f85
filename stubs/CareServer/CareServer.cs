// Stand-in for the care platform server (iccs-distribute config pull, bigdata data-buried-point):
// hands out a fresh report key, IV and token on every config pull and decrypts the reports sent with them.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace CareServer
{
    public class CareServer
    {
        // The config reply is sealed with the fixed key and IV the client holds (TranCareService.DecryptDataStr).
        private const string ConfigKey = "YOUR_AES_KEY_PLACEHOLDER_32CHARS";
        private const string ConfigIV = "IV_PLACEHOLDER16";

        /// <summary>Raised per accepted request: path and its plain JSON (reports decrypted).</summary>
        public event Action<string, string> Received;

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Tuple<string, string>> _keysByToken = new ConcurrentDictionary<string, Tuple<string, string>>();

        public CareServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Handle(context);
                }
            });
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            string reply = "";
            try
            {
                if (path == "/iccs-distribute/client/config-pull")
                {
                    string key = Guid.NewGuid().ToString("N");
                    string iv = Guid.NewGuid().ToString("N").Substring(0, 16);
                    string token = Guid.NewGuid().ToString("N");
                    _keysByToken[token] = Tuple.Create(key, iv);
                    string config = "{\"code\":2000,\"data\":{\"encrypt\":\"" + key + "\",\"initVector\":\"" + iv
                        + "\",\"token\":\"" + token + "\",\"ksid\":\"" + Guid.NewGuid().ToString("N") + "\"}}";
                    reply = Convert.ToBase64String(Crypt(true, Gzip(true, Encoding.UTF8.GetBytes(config)), ConfigKey, ConfigIV));
                    Received?.Invoke(path, body);
                }
                else if (path == "/bigdata/data-buried-point")
                {
                    string auth = context.Request.Headers["Authorization"] ?? "";
                    Tuple<string, string> keys;
                    if (!auth.StartsWith("Bearer ") || !_keysByToken.TryGetValue(auth.Substring(7), out keys))
                    {
                        status = 401;
                    }
                    else
                    {
                        string report = Encoding.UTF8.GetString(Gzip(false, Crypt(false, Convert.FromBase64String(body), keys.Item1, keys.Item2)));
                        reply = "{\"code\":2000}";
                        Received?.Invoke(path, report);
                    }
                }
                else
                {
                    status = 404;
                }
            }
            catch (Exception)
            {
                status = 400;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static byte[] Crypt(bool encrypt, byte[] data, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = encrypt
                    ? aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv))
                    : aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private static byte[] Gzip(bool compress, byte[] data)
        {
            using (var output = new MemoryStream())
            {
                if (compress)
                {
                    using (var gzip = new GZipStream(output, CompressionMode.Compress))
                    {
                        gzip.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                    {
                        gzip.CopyTo(output);
                    }
                }
                return output.ToArray();
            }
        }

        /// <summary>CareServer.exe [prefix]: serves until killed (Ctrl+C); prints every request it accepts.</summary>
        static void Main(string[] args)
        {
            var server = new CareServer(args.Length > 0 ? args[0] : "http://127.0.0.1:8787/");
            server.Received += (path, json) => Console.WriteLine("{0:HH:mm:ss} {1} {2}", DateTime.Now, path, json);
            server.Start();
            Console.WriteLine("Care server stand-in listening.");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
