using System.IO;
using System.Net;
using System.Net.Sockets;
using Velvirex.ConnectCore;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper.TCCP;
using Velvirex.Helper.TCCP.Models.Local;
using Xunit;

namespace ConnectCoreTests
{
    public class TccpClientTests
    {
        [Fact]
        public void AbilityExchangeWithoutPayloadIsStillAnswered()
        {
            // The peer stands where the phone is: the client is handed over once connected, as
            // NsdSocketHelper hands it over.
            TcpListener phoneSide = new TcpListener(IPAddress.Loopback, 0);
            phoneSide.Start();
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)phoneSide.LocalEndpoint).Port);
            using (TcpClient phone = phoneSide.AcceptTcpClient())
            {
                phone.ReceiveTimeout = 10000;
                TccpClientHelper.Instance.ReadAfterConnect(client, TCCPConstant.NSD_CONNECT_TYPE.PC_2_PHONE);
                try
                {
                    new BinaryWriter(phone.GetStream()).Write(TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_EX_ABILITY, null));

                    TccpCommonRequestParseResult answer = TccpReceiverUtil.TccpCommonProtocolParser(new BinaryReader(phone.GetStream()));
                    Assert.False(answer.isRequest);
                    Assert.True(TccpReceiverUtil.IsRequestCodeMatch(answer.requestCode, TCCPConstant.REQUEST_CODE_EX_ABILITY));
                }
                finally
                {
                    TccpClientHelper.Instance.Disconnect();
                    phoneSide.Stop();
                }
            }
        }
    }
}
