using System;

namespace Velvirex.ConnectCore.mDNS.Interface {
	/// <summary>
	/// 服务发现回调
	/// </summary>
	/// <param name="jsonByteArray"></param>
	/// <param name="length"></param>
	public delegate void ServiceFoundCallback(IntPtr jsonByteArray, int length);

	/// <summary>
	/// 服务丢失回调
	/// </summary>
	/// <param name="nameBytes"></param>
	/// <param name="nameLength"></param>
	public delegate void ServiceLostCallback(IntPtr nameBytes, int nameLength);

	/// <summary>
	/// Found and lost events pass native memory pointers with byte lengths; copy the data inside
	/// the handler, since the pointer is only given for the duration of the call.
	/// </summary>
	public interface ILanDnsDiscovery {
		/// <summary>
		/// 发现监听服务
		/// </summary>
		event ServiceFoundCallback OnServiceFound;
		/// <summary>
		/// 服务丢失监听
		/// </summary>
		event ServiceLostCallback OnServiceLost;
		/// <summary>
		/// 开始服务发现
		/// </summary>
		/// <param name="uuid"></param>
		/// <param name="serviceName"></param>
		/// <param name="serviceType"></param>
		void StartServiceDiscovery(string uuid, string serviceName, string serviceType);
		/// <summary>
		/// 停止服务发现
		/// </summary>
		/// <param name="uuid">PCUUID</param>
		void StopServiceDiscovery(string uuid);
	}
}
