/*
 * Holds the network-sharing flag that TccpSenderUtil serializes to JSON as a request payload.
 */
namespace Velvirex.Helper.TCCP.Models
{
   public class NetWorkShareOperateModel
    {

      public bool isEnableNetworkSharing;
        public bool isSuccess;
      
       public NetWorkShareOperateModel(bool isEnable)
        {
           this.isEnableNetworkSharing = isEnable;
        }
    }
}
