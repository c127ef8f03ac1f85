/*
 * Carries one parsed local TCCP message: its request code bytes, its JSON payload text and whether
 * it is a request, all set together by the constructor and changeable afterwards through the
 * public setters.
 */
namespace Velvirex.Helper.TCCP.Models.Local
{
    /// <summary>
    /// TCCP的本地通讯结果模型
    /// </summary>
    public class TccpCommonRequestParseResult
    {
        /// <summary>
        /// 请求编码
        /// </summary>
        public byte[] requestCode { get; set; }
        /// <summary>
        /// 负载板块
        /// </summary>
        public string payloadJson { get; set; }
        /// <summary>
        /// 是否为请求
        /// </summary>
        public bool isRequest { get; set; }

        public TccpCommonRequestParseResult(byte[] requestCode, string payloadJson, bool isRequest)
        {
            this.requestCode = requestCode;
            this.payloadJson = payloadJson;
            this.isRequest = isRequest;
        }
    }
}
