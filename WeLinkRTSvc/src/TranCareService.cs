/*
 * Talks to a remote care server over HTTP in two steps. FetchConfigurationAsync posts a JSON
 * request and decodes the reply by reversing the server's encoding: Base64 decode, then AES-CBC
 * decrypt with a key fixed in this class, then gzip decompress. On code 2000 it returns an
 * encryption key, IV, token and ksid. ReportTelemetryAsync runs the opposite pipeline on outgoing
 * data (JSON, then gzip, then AES with that key and IV) and posts the Base64 text with the token
 * as a bearer credential, so a successful fetch must come first. The helpers both paths use catch
 * their own exceptions and signal failure with null, which the public methods turn into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WeLinkRTSvc.Util;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WeLinkRTSvc.RootServiceSrc.PcDeviceActive
{
    /// <summary>
    /// Service for handling TRAN care platform communications
    /// </summary>
    public class TranCareService
    {
        /// <summary>
        /// Both endpoint URLs are built once in the constructor from the same base URL and stay
        /// fixed for the life of the instance.
        /// </summary>
        private readonly string _configRequestUrl;
        private readonly string _telemetryReportUrl;
        private readonly bool _isDebug;

        /// <summary>
        /// Initializes a new instance of the TranCareService class
        /// </summary>
        /// <param name="isDebug">Whether to use debug URLs</param>
        public TranCareService(bool isDebug)
        {
            _isDebug = isDebug;
            string baseUrl = isDebug
                ? "https://care-debug.example"
                : "https://care.example";
            // When an app setting named CareServerBaseUrl is present, it overrides the base URL in
            // both debug and release, so isDebug only matters when that setting is absent.
            baseUrl = System.Configuration.ConfigurationManager.AppSettings["CareServerBaseUrl"] ?? baseUrl;

            // Paths are appended by plain concatenation, so a configured base URL that ends with a
            // slash produces a double slash before the path.
            _configRequestUrl = baseUrl + "/iccs-distribute/client/config-pull";
            _telemetryReportUrl = baseUrl + "/bigdata/data-buried-point";
        }

        /// <summary>
        /// Fetches configuration from TRAN care server
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns>Configuration data if successful, null otherwise</returns>
        public async Task<(bool success, string encryptKey, string initVector, string token, string ksid)> FetchConfigurationAsync(object requestData)
        {
            string encryptKey = null;
            string initVector = null;
            string token = null;
            string ksid = null;

            // requestData is sent as JSON. A null result covers any non-2xx status, network error
            // or exception inside PostAsync.
            var responseContentStringify = await PostAsync(_configRequestUrl, requestData);
            if (responseContentStringify == null)
            {
                return (false, null, null, null, null);
            }

            try
            {
                // The reply body is Base64 text of AES-CBC ciphertext wrapping a gzip stream of
                // UTF-8 JSON. DecryptDataStr returns null on failure and Decompress turns null or
                // empty input into null, so this one check covers both steps.
                responseContentStringify = Decompress(DecryptDataStr(responseContentStringify));
                if (responseContentStringify == null)
                {
                    return (false, null, null, null, null);
                }

                // The JSON is parsed without a schema, and member access on the dynamic result is
                // resolved at run time. Any exception raised there falls into the catch below.
                dynamic responseContent = JsonConvert.DeserializeObject(responseContentStringify);
                // Only code 2000 counts as success. Any other code yields a failed result even
                // when the JSON is well formed.
                if (responseContent.code == 2000)
                {
                    // encrypt and initVector become the AES key and IV for ReportTelemetryAsync,
                    // and token becomes its bearer credential. ksid is only handed back to the
                    // caller; this class does nothing else with it.
                    encryptKey = responseContent.data.encrypt;
                    initVector = responseContent.data.initVector;
                    token = responseContent.data.token;
                    ksid = (responseContent.data.ksid);
                    return (true, encryptKey, initVector, token, ksid);
                }
                return (false, null, null, null, null);
            }
            catch (Exception)
            {
                // Decoding, decryption and JSON errors all collapse into the same failed tuple, so
                // the caller cannot tell them apart.
                return (false, null, null, null, null);
            }
        }

        /// <summary>
        /// Reports telemetry data to TRAN care server
        /// </summary>
        /// <param name="telemetryData">Telemetry data to be reported</param>
        /// <param name="encryptKey">Encryption key</param>
        /// <param name="initVector">Initialization vector</param>
        /// <param name="token">Authentication token</param>
        /// <returns>True if report was successful, false otherwise</returns>
        public async Task<bool> ReportTelemetryAsync(object telemetryData, string encryptKey, string initVector, string token)
        {
            // The payload is serialized to JSON, gzipped and then encrypted, which is the reverse
            // of the order in which FetchConfigurationAsync decodes replies.
            var compressedData = Compress(JsonConvert.SerializeObject(telemetryData));
            if (compressedData == null)
            {
                return false;
            }

            // encryptKey and initVector are used as their UTF-8 bytes, so they must encode to a
            // valid AES key size (16, 24 or 32 bytes) and a 16-byte IV. Otherwise Encrypt returns
            // null.
            var encrypted = Encrypt(compressedData, encryptKey, initVector);
            if (encrypted == null)
            {
                return false;
            }

            // Send HTTP request
            var response = await PostAsync(_telemetryReportUrl, encrypted, token, true);
            // Success means any 2xx status. The response body is only logged; its content is not
            // checked.
            if (response != null)
            {
                LogUtil.Debug($"Telemetry report succeeded. Response: {response}");
            }
            return response != null;
        }

        /// <summary>
        /// Sends an HTTP POST request in the specified format
        /// </summary>
        private async Task<string> PostAsync(string url, object data, string token = null, bool isRawData = false)
        {
            // A new HttpClient per call keeps the headers added below local to this one request.
            using (var httpClient = new HttpClient())
            {
                // Any exception inside this try maps to null, including those from header setup
                // and content creation. With isRawData, a data value that is not a string becomes
                // null through the as cast, and the StringContent constructor then throws.
                try
                {
                    // Add Authorization header if token is provided
                    if (!string.IsNullOrEmpty(token))
                    {
                        httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                    }

                    // Add other required headers
                    httpClient.DefaultRequestHeaders.Add("ver", "0");

                    // Create request content
                    HttpContent content = isRawData
                        ? new StringContent(data as string, Encoding.UTF8, "text/plain")
                        : new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                    // Send the request
                    LogUtil.Debug(url + "?" + JsonConvert.SerializeObject(data) ?? "");
                    var response = await httpClient.PostAsync(url, content);
                    // Only 2xx responses return their body, and callers read null as failure
                    // whatever the cause.
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Compresses data using GZip
        /// </summary>
        private byte[] Compress(string data)
        {
            // Returns null instead of throwing, for example when data is null and GetBytes fails.
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(outputStream, CompressionMode.Compress))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(data);
                        gzip.Write(bytes, 0, bytes.Length);
                    }
                    // ToArray runs only after the GZipStream has been disposed, because disposal
                    // writes the final block and the gzip footer. Reading the stream earlier would
                    // give a truncated archive.
                    return outputStream.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypts data using AES
        /// </summary>
        private string Encrypt(byte[] data, string key, string initVector)
        {
            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    // The key and IV strings are used as raw UTF-8 bytes, not decoded from hex or
                    // Base64.
                    aesAlg.Key = Encoding.UTF8.GetBytes(key);
                    aesAlg.IV = Encoding.UTF8.GetBytes(initVector);
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
                    {
                        // PKCS7 padding always adds at least one byte and rounds up to a 16-byte
                        // multiple. For example, 20 bytes become 32, and an exact 16-byte input
                        // gains a full padding block and also becomes 32.
                        byte[] encryptedBytes = encryptor.TransformFinalBlock(data, 0, data.Length);
                        return Convert.ToBase64String(encryptedBytes);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Carries the same key, IV and token as the FetchConfigurationAsync tuple, plus a success
        /// flag. It has no ksid property.
        /// </summary>
        public class ConfigurationResult
        {
            public string EncryptKey { get; set; }
            public string InitVector { get; set; }
            public string Token { get; set; }
            public bool IsSuccess { get; set; }
        }

        // AES Key and IV (should be securely stored in production)
        public static byte[] DecryptDataStr(string value)
        {
            // Decrypts the Base64 reply body with a key and IV fixed in code rather than the
            // server-issued pair. It returns the raw decrypted bytes (the gzip stream), or writes
            // the error message to the console and returns null.
            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes("YOUR_AES_KEY_PLACEHOLDER_32CHARS");
                byte[] ivBytes = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");
                
                // A body serialized as a JSON string arrives wrapped in quotes, so every quote
                // character is stripped. This cannot alter valid Base64, whose alphabet has no
                // quotes, and input that does not start with a quote is left as is.
                if (value.StartsWith("\""))
                {
                    value = value.Replace("\"", "");
                }

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = keyBytes;
                    aesAlg.IV = ivBytes;
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                    {
                        // Decrypt the data
                        byte[] plainBytes = Convert.FromBase64String(value);
                        // PKCS7 padding is checked and removed here, so a mismatched key or
                        // corrupted ciphertext typically throws at this point and ends in the
                        // catch.
                        return decryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"DecryptDataStr Exception: {ex.Message}");
                return null;
            }
        }

        // Method to convert a hex string to a byte array
        private static byte[] StringToByteArray(string hex)
        {
            // Each pair of hex digits becomes one byte, e.g. "0aFF" gives {0x0A, 0xFF}. An
            // odd-length string throws when the last Substring runs past the end, and non-hex
            // characters throw in Convert.ToByte.
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Reverses Compress by inflating a gzip byte array and decoding the result as UTF-8. Null
        /// or empty input returns null before any stream is created, which lets callers pass
        /// DecryptDataStr's output straight in.
        /// </summary>
        public static string Decompress(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            try
            {
                using (MemoryStream inputStream = new MemoryStream(bytes))
                using (GZipStream gzip = new GZipStream(inputStream, CompressionMode.Decompress))
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // CopyTo reads until the gzip stream ends, so the output holds the whole
                    // decompressed text. A non-gzip header throws and is caught below.
                    gzip.CopyTo(outputStream);
                    return Encoding.UTF8.GetString(outputStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Decompress Exception: {ex.Message}");
                return null;
            }
        }
    }
}
