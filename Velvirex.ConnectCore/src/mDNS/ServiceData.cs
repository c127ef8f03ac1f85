using System.Collections.Generic;

namespace Velvirex.ConnectCore.mDNS
{
    /// <summary>
    /// 服务数据类，用于组册到MDNS的服务属性
    /// </summary>
    public class ServiceData
    {
        /// <summary>
        /// mDNS服务的名称
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 命令和端口的键值对，这是个集合。
        /// </summary>
        public Dictionary<string, int> ServicecmdSvc { get; set; }
        /// <summary>
        /// 发布服务的本机Ip地址
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// 发布服务的本机MAC地址的bytes数组，注意：字节数组6个数
        /// </summary>
        public byte[] BtAddress { get; set; }

        /// <summary>
        /// 厂商自定义的Complete 16-bit Service UUIDs (data type 0x03), 4字节数组,11050001（ServicecmdSvc）
        /// </summary>
        public byte[] Data16 { get; set; }

        /// <summary>
        /// 厂商自定义的 Manufacturer Specific data (data type 0xFF),6个字节数组（btAddress）
        /// </summary>
        public byte[] DataFF { get; set; }

        /// <summary>
        /// 厂商自定义的Complete Local Name (data type 0x09),8个字节数组
        /// </summary>
        public byte[] Data09 { get; set; }


        /// <summary>
        /// 服务数据类的构造函数，几个参数分布对应类的几个成员的赋值
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="ipAddress">服务发布的IP地址</param>
        /// <param name="servicecmdSvc">服务的命令和端口的键值对</param>
        /// <param name="btAddress">服务主机的Mac地址</param>
        /// <param name="data16">BLE Advertisement数据包 厂商自定义的Complete 16-bit Service UUIDs</param>
        /// <param name="dataFF">BLE Advertisement数据包 厂商自定义的Manufacturer Specific data</param>
        /// <param name="data09">BLE Advertisement数据包 厂商自定义的Complete Local Name</param>
        public ServiceData(string serviceName, string ipAddress, Dictionary<string, int> servicecmdSvc, byte[] btAddress, byte[] data16, byte[] dataFF, byte[] data09)
        {
            // Values are stored as passed; arrays and the dictionary are not copied or checked for
            // length.
            this.ServiceName = serviceName;
            this.IPAddress = ipAddress;
            this.ServicecmdSvc = servicecmdSvc;
            this.BtAddress = btAddress;
            this.Data16 = data16;
            this.DataFF = dataFF;
            this.Data09 = data09;
        }
    }
}
