using System.Collections.Generic;
using Velvirex.ConnectCore.gRpc;

namespace Velvirex.ConnectCore.mDNS.Interface {
	/// <summary>
	/// Starts and stops announcing this PC on the local network, and can query for services by
	/// type.
	/// </summary>
	public interface ILanDnsBroadcaster {
		/// <summary>
		/// 开启广播
		/// </summary>
		/// <param name="wifiIpAddress">IP地址</param>
		/// <param name="port">广播端口</param>
		/// <param name="serviceName">域名</param>
		/// <param name="serviceType">服务类型</param>
		/// <param name="services">监听的IP，端口</param>
		/// <param name="advData">广播sd数据</param>
		void StartBroadcasting(string wifiIpAddress, ushort port, string serviceName, string serviceType, Dictionary<string, int> services, byte[] advData);
		/// <summary>
		/// 停止广播
		/// </summary>
		void StopBroadcasting();
		/// <summary>
		/// 获取广播的全称，域名+服务类型
		/// </summary>
		/// <returns></returns>
		string GetBroadcastingFullName();

		/// <summary>
		/// 根据服务类型查询服务
		/// </summary>
		/// <param name="serviceType">服务类型</param>
		void QueryService(string serviceType);

	}
}
