using System.IO;
using System.Text;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper.TCCP;
using Velvirex.Helper.TCCP.Models.Local;
using Xunit;

namespace HelperTests
{
    public class TccpFrameTests
    {
        private static TccpCommonRequestParseResult ParseFirst(byte[] frames)
        {
            return TccpReceiverUtil.TccpCommonProtocolParser(new BinaryReader(new MemoryStream(frames)));
        }

        [Fact]
        public void RequestSentBySenderParsesBackWithCommandAndPayload()
        {
            var stream = new MemoryStream();
            TccpSenderUtil.SendNetWorkShareOperateRequest(new BinaryWriter(stream), true);
            var result = ParseFirst(stream.ToArray());

            Assert.True(result.isRequest);
            Assert.True(TccpReceiverUtil.IsRequestCodeMatch(result.requestCode, TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE));
            Assert.Contains("true", result.payloadJson);
        }

        [Fact]
        public void ResponseEchoesTheRequestCodeAndPayload()
        {
            var payload = Encoding.UTF8.GetBytes("{\"isDisconnect\":true}");
            var result = ParseFirst(TccpReceiverUtil.ResponeMaker(200, payload, TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT));

            Assert.False(result.isRequest);
            Assert.True(TccpReceiverUtil.IsRequestCodeMatch(result.requestCode, TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT));
            Assert.Equal("{\"isDisconnect\":true}", result.payloadJson);
        }

        [Fact]
        public void BackToBackFramesStayAligned()
        {
            var first = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT, Encoding.UTF8.GetBytes("{\"a\":1}"));
            var second = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE, null);
            var reader = new BinaryReader(new MemoryStream(Concat(first, second)));

            Assert.Equal("{\"a\":1}", TccpReceiverUtil.TccpCommonProtocolParser(reader).payloadJson);
            var next = TccpReceiverUtil.TccpCommonProtocolParser(reader);
            Assert.True(TccpReceiverUtil.IsRequestCodeMatch(next.requestCode, TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE));
            Assert.Equal("", next.payloadJson);
        }

        [Fact]
        public void UnknownHeaderWrongVersionAndTruncatedFrameGiveNull()
        {
            var frame = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE, Encoding.UTF8.GetBytes("{}"));
            Assert.Null(ParseFirst(Encoding.ASCII.GetBytes("XXXX\u0001\0\0\0\0")));

            var wrongVersion = (byte[])frame.Clone();
            wrongVersion[4] = 2;
            Assert.Null(ParseFirst(wrongVersion));

            var truncated = new byte[frame.Length - 5];
            System.Array.Copy(frame, truncated, truncated.Length);
            Assert.Null(ParseFirst(truncated));
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var all = new byte[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }
    }
}
