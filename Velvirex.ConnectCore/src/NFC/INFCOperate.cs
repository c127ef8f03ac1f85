namespace Velvirex.ConnectCore.NFC {
	/// <summary>
	/// 统一NFC读写方法的抽象类，定义统一的方法入口，规避SDK之间的差异
	/// </summary>
	public interface INFCOperate {
		/// <summary>
		/// 写P2P数据信道
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		int WriteP2PChannel(int channel);
		/// <summary>
		/// 写PC-基本信息到设备
		/// </summary>
		/// <param name="pcUUID"></param>
		/// <param name="btMac"></param>
		/// <param name="p2PMac"></param>
		/// <param name="goSSID"></param>
		/// <param name="goPWD"></param>
		/// <param name="goChannel"></param>
		/// <returns></returns>
		int WritePCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel);
		/// <summary>
		/// 读取PC-基本信息
		/// </summary>
		/// <param name="pcUUID"></param>
		/// <param name="btMac"></param>
		/// <param name="p2PMac"></param>
		/// <param name="goSSID"></param>
		/// <param name="goPWD"></param>
		/// <param name="goChannel"></param>
		/// <returns></returns>
		int readPCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel);
	}
}
