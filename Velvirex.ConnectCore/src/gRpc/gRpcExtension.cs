/*
 * Defines the enums that the connection layer exchanges over gRPC, plus a small static class that
 * converts SDK values and status strings into them. Each enum member carries a protobuf
 * OriginalName attribute, which the protobuf runtime uses to match the member to its .proto name.
 * Each member also carries a suppression whose justification forbids renaming, so member names,
 * attribute names and numeric values must stay as they are. The gRpcUtil methods are pure lookups
 * with no shared state, and every unmatched input falls back to one fixed member instead of
 * throwing.
 */
using static Velvirex.Helper.TCCP.Models.SupplyProperties;
using Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

/// <summary>
/// GetDeviceType below maps into this enum and sends any unrecognised source value to
/// PhonetypeStraightplate (2), not to the zero member.
/// </summary>
public enum DeviceType {
	/// <summary>
	/// 折直
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PHONE_TYPE_FOLD_VERTICAL")] PhoneTypeFoldVertical = 0,
	/// <summary>
	/// 折横
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PHONE_TYPE_FOLD_HORIZON")] PhoneTypeFoldHorizon = 1,
	/// <summary>
	/// 直板
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PHONETYPE_STRAIGHTPLATE")] PhonetypeStraightplate = 2,
	/// <summary>
	/// pad
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PAD")] Pad = 3,
}
/// <summary>
/// 连接状态
/// </summary>
public enum ConnectState {
	/// <summary>
	/// Default (0) is also what GetConnectState returns for any unrecognised or null status string,
	/// so an unset state and an unparsed one look the same.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_DEFAULT")] Default = 0,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_FAIL")] Fail = 1,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_SUCCESS")] Success = 2,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_REFUSE")] Refuse = 3,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_AGREE")] Agree = 4,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CONNECT_STATE_DISCONNECTED")] Disconnected = 5,
}

/// <summary>
/// 投屏状态
/// </summary>
public enum CastState {
	/// <summary>
	/// Fail is 0, so default(CastState), the value of an unset field, reads as a failed cast.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CAST_STATE_FAIL")] Fail = 0,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CAST_STATE_SUCCESS")] Success = 1,
}

/// <summary>
/// Close is 0, so a zero or unset value means sharing is closed; a failed attempt to open is the
/// separate Error member.
/// </summary>
public enum NetworkShareState {
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("NETWORK_SHARE_STATE_CLOSE")] Close = 0,
	/// <summary>
	/// 开启成功
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("NETWORK_SHARE_STATE_OPEN")] Open = 1,
	/// <summary>
	/// 开启失败
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("NETWORK_SHARE_STATE_ERROR")] Error = 2,
}

/// <summary>
/// 连接类型
/// </summary>
public enum ConnectType {
	/// <summary>
	/// 未知
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("UNKNOW")] Unknow = 0,
	/// <summary>
	/// pc端连手机
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PC_TO_PHONE")] PcToPhone = 1,
	/// <summary>
	/// 手机连PC端
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("PHONE_TO_PC")] PhoneToPc = 2,
	/// <summary>
	/// GetConnectType yields this member for the input string "SCAN", not "QRCODE".
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("QRCODE")] Qrcode = 3,
	/// <summary>
	/// Produced from the string "USB", the only accepted input whose text matches its OriginalName.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("USB")] Usb = 4,
}

/// <summary>
/// Here the OriginalName strings equal the member names, unlike the upper-case names used by most
/// other enums in this file.
/// </summary>
public enum AdapterType {
	/// <summary>
	/// 未知
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("UnknownType")] UnknownType = 0,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("WiFi")] WiFi = 1,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("BlueTooth")] BlueTooth = 2,
}

/// <summary>
/// mDNS广播状态
/// </summary>
public enum WiFiDirectPublisherStatus {
	/// <summary>
	/// 已创建
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("CREATED")] Created = 0,
	/// <summary>
	/// 开始广播
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("STARTED")] Started = 1,
	/// <summary>
	/// 广播终止
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("STOPPED")] Stopped = 2,
	/// <summary>
	/// 广播异常
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("ABORTED")] Aborted = 3,
}

/// <summary>
/// 回复态
/// </summary>
public enum ReplyState {
	/// <summary>
	/// 回复错误
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("REPLY_STATE_ERROR")] Error = 0,
	/// <summary>
	/// 回复成功
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("REPLY_STATE_SUCCESS")] Success = 1,
}
/// <summary>
/// As with AdapterType, proto names equal member names, and Unknown (0) is the default value.
/// </summary>
public enum RadiosState {
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("Unknown")] Unknown = 0,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("On")] On = 1,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("Off")] Off = 2,
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "Enum匹配类型使用，不能修改。")]
	[pbr::OriginalName("Disabled")] Disabled = 3,
}

namespace Velvirex.ConnectCore.gRpc {
	/// <summary>
	/// Stateless static helpers that translate incoming values into the enums above; each method is
	/// a single switch with a fallback default.
	/// </summary>
	public class gRpcUtil {

		/// <summary>
		/// Maps the SDK device type to the wire enum by meaning; for example, Phonetypefoldhorizon
		/// returns PhoneTypeFoldHorizon (1). The explicit straight-plate case and the default
		/// return the same member, so afterwards an unknown value cannot be told apart from a
		/// straight-plate phone.
		/// </summary>
		public static DeviceType GetDeviceType(PCConnectDeviceType phoneType) {
			switch (phoneType) {
				case PCConnectDeviceType.Phonetypestraightplate:
					return DeviceType.PhonetypeStraightplate;
				case PCConnectDeviceType.Phonetypefoldhorizon:
					return DeviceType.PhoneTypeFoldHorizon;
				case PCConnectDeviceType.Phonetypefoldvertical:
					return DeviceType.PhoneTypeFoldVertical;
				case PCConnectDeviceType.Pad:
					return DeviceType.Pad;
				default: return DeviceType.PhonetypeStraightplate;
			}
		}
		/// <summary>
		/// Matching is exact and case-sensitive: "DisConnected" with a capital C gives Disconnected
		/// (5), while "Disconnected" or null falls to the default case and gives Default (0).
		/// </summary>
		public static ConnectState GetConnectState(string connectStatus) {
			switch (connectStatus) {
				case "Fail": return ConnectState.Fail;
				case "Agree": return ConnectState.Agree;
				case "Refuse": return ConnectState.Refuse;
				case "Success": return ConnectState.Success;
				case "DisConnected": return ConnectState.Disconnected;
				default: return ConnectState.Default;
			}
		}
		/// <summary>
		/// The accepted tokens differ from ConnectType's OriginalName values, so passing
		/// "PC_TO_PHONE" returns Unknow while "PC_2_PHONE" returns PcToPhone (1); null also yields
		/// Unknow.
		/// </summary>
		public static ConnectType GetConnectType(string connectType) {

			switch (connectType) {
				case "PC_2_PHONE": return ConnectType.PcToPhone;
				case "PHONE_2_PC": return ConnectType.PhoneToPc;
				case "SCAN": return ConnectType.Qrcode;
				case "USB": return ConnectType.Usb;
				default: return ConnectType.Unknow;
			}
		}
	}
}
