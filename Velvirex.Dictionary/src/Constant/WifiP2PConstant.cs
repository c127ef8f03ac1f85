/*
 * Holds the shared access-point password and the file and message ports, and can either replace
 * the password with a fresh random one or restore its initial value. AP_PWD is public, static and
 * writable, so whichever method ran last decides what every later reader sees.
 */
using System.Security.Cryptography;
using System.Text;

namespace Velvirex.Dictionary.Constant
{
    public class WifiP2PConstant
    {
        #region 基本配置
        public static string GetAndSetAP_PWD()
        {
            AP_PWD = GenerateStrongPassword(8);
            return AP_PWD;
        }
        public static string GetAndReSetAP_PWD()
        {
            AP_PWD = "112233Aa";
            return AP_PWD;
        }

        /// <summary>
        /// Each random byte picks a character by modulo. The set has 64 characters and 256 is a
        /// multiple of 64, so each character is equally likely.
        /// </summary>
        private static string GenerateStrongPassword(int length)
        {
            byte[] randomBytes = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }

            // 定义允许的字符集（包含大小写字母、数字和可选特殊字符）
            string characters = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789!@#$%^&*";
            StringBuilder password = new StringBuilder(length);

            for (int i = 0; i < length; i++)
            {
                // 使用随机字节确定字符集索引
                password.Append(characters[randomBytes[i] % characters.Length]);
            }

            return password.ToString();
        }

        public static string AP_PWD = "112233Aa";

        public static readonly int AP_FILE_PORT = 50001;
        public static readonly int AP_MESSAGE_PORT = 50002;
        #endregion

    }
}
