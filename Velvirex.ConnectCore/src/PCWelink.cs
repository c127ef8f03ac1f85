/*
 * Defines both ends of a gRPC service named PCWelink over Protocol Buffers messages, with 34 RPCs:
 * six server-streaming subscriptions and 28 unary calls. Two shared helpers turn messages into
 * bytes and back, taking a buffer-based path when the message type supports it. One Marshaller per
 * message type joins those helpers with that type's parser. Each RPC then gets a static Method
 * descriptor built from the service name, RPC name, call kind and two marshallers. PCWelinkClient
 * sends calls through those descriptors, and BindService attaches PCWelinkBase's handlers to the
 * same descriptors, so both ends agree on names and encoding.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
public static partial class PCWelink
{
  /// <summary>
  /// Service part of every RPC path: gRPC forms a method's full name as a slash, this value, a
  /// slash and the RPC name, for example /PCWelink/StartBleScan. Client and server must hold the
  /// same string, so changing it breaks calls against any peer still using the old one. It is
  /// declared before the marshallers and descriptors because static field initializers run in text
  /// order, and the Method constructors below read it.
  /// </summary>
  static readonly string __ServiceName = "PCWelink";

  /// <summary>
  /// Serializer shared by all 24 marshallers in this class. It takes the non-generic IMessage so a
  /// single delegate fits every message type, and the gRPC runtime calls it once for each outgoing
  /// message with that call's SerializationContext.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
  {
    // Messages that implement IBufferMessage can be encoded straight into the transport's buffer
    // writer, which avoids building an intermediate byte array for each send.
    if (message is global::Google.Protobuf.IBufferMessage)
    {
      // The payload length has to be declared before any bytes are written, so the encoded size is
      // computed first; CalculateSize walks the whole message, which makes this a second pass over
      // its fields.
      context.SetPayloadLength(message.CalculateSize());
      // Encodes the message into the writer obtained from the context; the number of bytes written
      // must equal the length declared on the previous line.
      global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
      // Completing with no argument tells the context that the buffer writer already holds the
      // entire payload.
      context.Complete();
      // This return is required: falling through would complete the same context a second time,
      // with a byte array as well.
      return;
    }
    // Fallback for message types without buffer support: the whole message is encoded into a new
    // byte array, and that array both supplies the payload and completes the context in one call.
    context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
  }

  /// <summary>
  /// Per-type cache of whether T supports buffer parsing. Because it is a static generic class, the
  /// runtime keeps one copy for each closed type and runs its initializer once per type, so the
  /// reflection test below runs once per message type rather than once per message.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static class __Helper_MessageCache<T>
  {
    /// <summary>
    /// True when T is assignable to IBufferMessage, the same interface the serializer tests on an
    /// instance; GetTypeInfo reaches IsAssignableFrom through the reflection API instead of calling
    /// it on Type directly.
    /// </summary>
    public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
  }

  /// <summary>
  /// Deserializer shared by all marshallers. Each caller passes the static Parser of its own
  /// message type, so T selects both the parser and the cached flag, and the constraint ties the
  /// parser to the type it produces.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
  {
    // The flag comes from the per-type cache rather than from a test on an instance, because no
    // message object exists until parsing is done.
    if (__Helper_MessageCache<T>.IsBufferMessage)
    {
      // Parses directly from the received payload as a read-only sequence, which may span several
      // segments, without first copying it into one contiguous array.
      return parser.ParseFrom(context.PayloadAsReadOnlySequence());
    }
    // Types without buffer support get the payload copied into a newly allocated array, which is
    // then parsed; each incoming message costs one such allocation.
    return parser.ParseFrom(context.PayloadAsNewBuffer());
  }

  /// <summary>
  /// Marshaller for Request, the argument of 18 of the 34 RPCs, from the scan and cast calls to
  /// every subscription outside the screen group. Every marshaller here pairs the shared serializer
  /// with a lambda that passes its own type's Parser, so they differ only in how they decode.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::Request> __Marshaller_Request = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Request.Parser));
  /// <summary>
  /// Marshaller for Reply, the response of 16 unary RPCs, including every UnSub call except the two
  /// screen ones, which answer with ExtendScreenReply instead.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::Reply> __Marshaller_Reply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Reply.Parser));
  /// <summary>
  /// Marshaller for PhoneList, used only as the item type of the SubBleScanResultById stream; each
  /// item that arrives on that stream is decoded through it separately.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::PhoneList> __Marshaller_PhoneList = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::PhoneList.Parser));
  /// <summary>
  /// Marshaller for ConnectRequest, whose only use is as the argument of BleConnectPhone.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ConnectRequest> __Marshaller_ConnectRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ConnectRequest.Parser));
  /// <summary>
  /// Marshaller for CurrentPhone, used only as the response of GetConnectedDeviceInfo.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::CurrentPhone> __Marshaller_CurrentPhone = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::CurrentPhone.Parser));
  /// <summary>
  /// Marshaller for QRCodeInfo, used only as the response of GetQRCodeInfo; the matching
  /// DisposeQrCode call sends a plain Request and gets a Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::QRCodeInfo> __Marshaller_QRCodeInfo = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::QRCodeInfo.Parser));
  /// <summary>
  /// Marshaller for NetworkShareStateRequest, the argument of SetShareNetworkState and of no other
  /// RPC.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::NetworkShareStateRequest> __Marshaller_NetworkShareStateRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::NetworkShareStateRequest.Parser));
  /// <summary>
  /// Marshaller for PhoneConnectRequest, the argument of PhoneConnectAnswers only.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::PhoneConnectRequest> __Marshaller_PhoneConnectRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::PhoneConnectRequest.Parser));
  /// <summary>
  /// Marshaller for Adapter, the argument shared by GetAdapterState and OpenAdapter, so both calls
  /// name their target with the same message type.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::Adapter> __Marshaller_Adapter = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Adapter.Parser));
  /// <summary>
  /// Marshaller for AdapterState, serving both the unary GetAdapterState response and the items of
  /// the SubAdapterStateChangeById stream, so a single query and the subscription deliver the same
  /// message shape.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::AdapterState> __Marshaller_AdapterState = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::AdapterState.Parser));
  /// <summary>
  /// Marshaller for ExtendScreenRequest, the argument of both screen subscriptions and of their two
  /// UnSub calls, so subscribing and unsubscribing send the same message type.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ExtendScreenRequest> __Marshaller_ExtendScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ExtendScreenRequest.Parser));
  /// <summary>
  /// Marshaller for ScreenTccpEvent, the item type of the SubScreenTccpEvent stream and used
  /// nowhere else.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ScreenTccpEvent> __Marshaller_ScreenTccpEvent = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ScreenTccpEvent.Parser));
  /// <summary>
  /// Marshaller for ExtendScreenReply, the response shared by eight screen-group unary RPCs: the
  /// two screen UnSub calls plus CreateScreen, ResetScreenConfig, DestroyScreen, RotationScreen,
  /// PauseScreen and ResumeScreen.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ExtendScreenReply> __Marshaller_ExtendScreenReply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ExtendScreenReply.Parser));
  /// <summary>
  /// Marshaller for ScreenResultEvent, the item type of the SubScreenEventType stream.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ScreenResultEvent> __Marshaller_ScreenResultEvent = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ScreenResultEvent.Parser));
  /// <summary>
  /// Marshaller for CreateScreenRequest; each screen operation from here to ResumeScreen has its
  /// own request type, though all of them answer with ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::CreateScreenRequest> __Marshaller_CreateScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::CreateScreenRequest.Parser));
  /// <summary>
  /// Marshaller for ResetScreenConfigRequest, the argument of ResetScreenConfig only.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ResetScreenConfigRequest> __Marshaller_ResetScreenConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ResetScreenConfigRequest.Parser));
  /// <summary>
  /// Marshaller for DestroyScreenRequest, the argument of DestroyScreen only.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::DestroyScreenRequest> __Marshaller_DestroyScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::DestroyScreenRequest.Parser));
  /// <summary>
  /// Marshaller for RotationScreenRequest, the argument of RotationScreen only.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::RotationScreenRequest> __Marshaller_RotationScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::RotationScreenRequest.Parser));
  /// <summary>
  /// Marshaller for PauseScreenRequest, used by PauseScreen; the resume call below has a separate
  /// request type rather than sharing this one.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::PauseScreenRequest> __Marshaller_PauseScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::PauseScreenRequest.Parser));
  /// <summary>
  /// Marshaller for ResumeScreenRequest, the argument of ResumeScreen only.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::ResumeScreenRequest> __Marshaller_ResumeScreenRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::ResumeScreenRequest.Parser));
  /// <summary>
  /// Marshaller for BackupRequest, the argument of SendBackupMessage, which answers with the common
  /// Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::BackupRequest> __Marshaller_BackupRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::BackupRequest.Parser));
  /// <summary>
  /// Marshaller for WiFiDirectStatusReply, the response of GetWiFiDirectStatus; unlike the adapter
  /// calls, the matching subscription streams a different type, WiFiDirectStatusChangedEvent.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::WiFiDirectStatusReply> __Marshaller_WiFiDirectStatusReply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::WiFiDirectStatusReply.Parser));
  /// <summary>
  /// Marshaller for WiFiDirectStatusChangedEvent, the item type of the SubWiFiDirectStatusChanged
  /// stream.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::WiFiDirectStatusChangedEvent> __Marshaller_WiFiDirectStatusChangedEvent = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::WiFiDirectStatusChangedEvent.Parser));
  /// <summary>
  /// Marshaller for PhoneNetworkShareClosedEvent, the item type of the SubPhoneNetworkShareClosed
  /// stream, which is opened with a plain Request.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Marshaller<global::PhoneNetworkShareClosedEvent> __Marshaller_PhoneNetworkShareClosedEvent = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::PhoneNetworkShareClosedEvent.Parser));

  /// <summary>
  /// Descriptor for StartBleScan, a unary call: one Request goes out and one Reply comes back. Each
  /// descriptor is the single key used both by the client's CallInvoker calls and by BindService,
  /// so the name string and marshaller pair given here decide what crosses the wire. The request
  /// marshaller comes before the response marshaller.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_StartBleScan = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "StartBleScan",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for StopBleScan, the same Request to Reply shape as StartBleScan. This class keeps
  /// no state tying the two together; any pairing between starting and stopping is left to the
  /// server.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_StopBleScan = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "StopBleScan",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for SubBleScanResultById, a server-streaming call: one Request opens it and the
  /// server may send any number of PhoneList items until it finishes the call or the client cancels
  /// it.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::PhoneList> __Method_SubBleScanResultById = new grpc::Method<global::Request, global::PhoneList>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubBleScanResultById",
      __Marshaller_Request,
      __Marshaller_PhoneList);

  /// <summary>
  /// Descriptor for UnSubBleScanResultById, a separate unary call with the same Request type as the
  /// subscription it pairs with; sending it does not by itself dispose the client's stream object.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_UnSubBleScanResultById = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubBleScanResultById",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for BleConnectPhone, the only RPC that takes ConnectRequest; it answers with the
  /// common Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ConnectRequest, global::Reply> __Method_BleConnectPhone = new grpc::Method<global::ConnectRequest, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "BleConnectPhone",
      __Marshaller_ConnectRequest,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for TearDown, a unary Request to Reply call.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_TearDown = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "TearDown",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for GetConnectedDeviceInfo, which sends a plain Request and receives CurrentPhone.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::CurrentPhone> __Method_GetConnectedDeviceInfo = new grpc::Method<global::Request, global::CurrentPhone>(
      grpc::MethodType.Unary,
      __ServiceName,
      "GetConnectedDeviceInfo",
      __Marshaller_Request,
      __Marshaller_CurrentPhone);

  /// <summary>
  /// Descriptor for GetQRCodeInfo, a unary call returning QRCodeInfo for a plain Request.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::QRCodeInfo> __Method_GetQRCodeInfo = new grpc::Method<global::Request, global::QRCodeInfo>(
      grpc::MethodType.Unary,
      __ServiceName,
      "GetQRCodeInfo",
      __Marshaller_Request,
      __Marshaller_QRCodeInfo);

  /// <summary>
  /// Descriptor for DisposeQrCode. Its name spells Qr in a different case from GetQRCodeInfo;
  /// method names are matched exactly, so the string must stay as the server defines it.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_DisposeQrCode = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "DisposeQrCode",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for KeepAlive, an ordinary unary RPC with Request and Reply; it is sent like any
  /// other call and is not the channel's transport-level keepalive.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_KeepAlive = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "KeepAlive",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for StartCast, unary, Request to Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_StartCast = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "StartCast",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for StopCast, the same shape as StartCast; nothing in this class orders the two
  /// calls.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_StopCast = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "StopCast",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for SetShareNetworkState, taking NetworkShareStateRequest and answering with Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::NetworkShareStateRequest, global::Reply> __Method_SetShareNetworkState = new grpc::Method<global::NetworkShareStateRequest, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "SetShareNetworkState",
      __Marshaller_NetworkShareStateRequest,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for PhoneConnectAnswers, taking PhoneConnectRequest and answering with Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::PhoneConnectRequest, global::Reply> __Method_PhoneConnectAnswers = new grpc::Method<global::PhoneConnectRequest, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "PhoneConnectAnswers",
      __Marshaller_PhoneConnectRequest,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for GetAdapterState, the only RPC with both an Adapter argument and an AdapterState
  /// result.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Adapter, global::AdapterState> __Method_GetAdapterState = new grpc::Method<global::Adapter, global::AdapterState>(
      grpc::MethodType.Unary,
      __ServiceName,
      "GetAdapterState",
      __Marshaller_Adapter,
      __Marshaller_AdapterState);

  /// <summary>
  /// Descriptor for SubAdapterStateChangeById, server-streaming: a plain Request opens a stream of
  /// AdapterState items, the same type GetAdapterState returns once.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::AdapterState> __Method_SubAdapterStateChangeById = new grpc::Method<global::Request, global::AdapterState>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubAdapterStateChangeById",
      __Marshaller_Request,
      __Marshaller_AdapterState);

  /// <summary>
  /// Descriptor for UnSubAdapterStateChangeById, unary with the same Request type as the
  /// subscription.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_UnSubAdapterStateChangeById = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubAdapterStateChangeById",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for OpenAdapter, which takes the same Adapter type as GetAdapterState but returns
  /// only the common Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Adapter, global::Reply> __Method_OpenAdapter = new grpc::Method<global::Adapter, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "OpenAdapter",
      __Marshaller_Adapter,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for SubScreenTccpEvent, server-streaming: an ExtendScreenRequest opens a stream of
  /// ScreenTccpEvent items.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ExtendScreenRequest, global::ScreenTccpEvent> __Method_SubScreenTccpEvent = new grpc::Method<global::ExtendScreenRequest, global::ScreenTccpEvent>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubScreenTccpEvent",
      __Marshaller_ExtendScreenRequest,
      __Marshaller_ScreenTccpEvent);

  /// <summary>
  /// Descriptor for UnSubScreenTccpEvent, unary; it takes the same ExtendScreenRequest as the
  /// subscription but returns ExtendScreenReply rather than Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ExtendScreenRequest, global::ExtendScreenReply> __Method_UnSubScreenTccpEvent = new grpc::Method<global::ExtendScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubScreenTccpEvent",
      __Marshaller_ExtendScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for SubScreenEventType, a second screen subscription opened with the same
  /// ExtendScreenRequest type but streaming ScreenResultEvent items.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ExtendScreenRequest, global::ScreenResultEvent> __Method_SubScreenEventType = new grpc::Method<global::ExtendScreenRequest, global::ScreenResultEvent>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubScreenEventType",
      __Marshaller_ExtendScreenRequest,
      __Marshaller_ScreenResultEvent);

  /// <summary>
  /// Descriptor for UnSubScreenEventType, the unary counterpart of SubScreenEventType, answering
  /// with ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ExtendScreenRequest, global::ExtendScreenReply> __Method_UnSubScreenEventType = new grpc::Method<global::ExtendScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubScreenEventType",
      __Marshaller_ExtendScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for CreateScreen, unary, CreateScreenRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::CreateScreenRequest, global::ExtendScreenReply> __Method_CreateScreen = new grpc::Method<global::CreateScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "CreateScreen",
      __Marshaller_CreateScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for ResetScreenConfig, unary, ResetScreenConfigRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ResetScreenConfigRequest, global::ExtendScreenReply> __Method_ResetScreenConfig = new grpc::Method<global::ResetScreenConfigRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "ResetScreenConfig",
      __Marshaller_ResetScreenConfigRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for DestroyScreen, unary, DestroyScreenRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::DestroyScreenRequest, global::ExtendScreenReply> __Method_DestroyScreen = new grpc::Method<global::DestroyScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "DestroyScreen",
      __Marshaller_DestroyScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for RotationScreen, unary, RotationScreenRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::RotationScreenRequest, global::ExtendScreenReply> __Method_RotationScreen = new grpc::Method<global::RotationScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "RotationScreen",
      __Marshaller_RotationScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for PauseScreen, unary, PauseScreenRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::PauseScreenRequest, global::ExtendScreenReply> __Method_PauseScreen = new grpc::Method<global::PauseScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "PauseScreen",
      __Marshaller_PauseScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for ResumeScreen, unary, ResumeScreenRequest to ExtendScreenReply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::ResumeScreenRequest, global::ExtendScreenReply> __Method_ResumeScreen = new grpc::Method<global::ResumeScreenRequest, global::ExtendScreenReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "ResumeScreen",
      __Marshaller_ResumeScreenRequest,
      __Marshaller_ExtendScreenReply);

  /// <summary>
  /// Descriptor for SendBackupMessage, unary, BackupRequest to Reply.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::BackupRequest, global::Reply> __Method_SendBackupMessage = new grpc::Method<global::BackupRequest, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "SendBackupMessage",
      __Marshaller_BackupRequest,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for GetWiFiDirectStatus, a unary call returning WiFiDirectStatusReply for a plain
  /// Request.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::WiFiDirectStatusReply> __Method_GetWiFiDirectStatus = new grpc::Method<global::Request, global::WiFiDirectStatusReply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "GetWiFiDirectStatus",
      __Marshaller_Request,
      __Marshaller_WiFiDirectStatusReply);

  /// <summary>
  /// Descriptor for SubWiFiDirectStatusChanged, server-streaming WiFiDirectStatusChangedEvent items
  /// after one plain Request.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::WiFiDirectStatusChangedEvent> __Method_SubWiFiDirectStatusChanged = new grpc::Method<global::Request, global::WiFiDirectStatusChangedEvent>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubWiFiDirectStatusChanged",
      __Marshaller_Request,
      __Marshaller_WiFiDirectStatusChangedEvent);

  /// <summary>
  /// Descriptor for UnSubWiFiDirectStatusChanged, unary with the same Request type as its
  /// subscription.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_UnSubWiFiDirectStatusChanged = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubWiFiDirectStatusChanged",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>
  /// Descriptor for SubPhoneNetworkShareClosed, server-streaming PhoneNetworkShareClosedEvent items
  /// after one plain Request.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::PhoneNetworkShareClosedEvent> __Method_SubPhoneNetworkShareClosed = new grpc::Method<global::Request, global::PhoneNetworkShareClosedEvent>(
      grpc::MethodType.ServerStreaming,
      __ServiceName,
      "SubPhoneNetworkShareClosed",
      __Marshaller_Request,
      __Marshaller_PhoneNetworkShareClosedEvent);

  /// <summary>
  /// Descriptor for UnSubPhoneNetworkShareClosed, the last of the six UnSub calls; like each of
  /// them, it uses the same request type as its subscription.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  static readonly grpc::Method<global::Request, global::Reply> __Method_UnSubPhoneNetworkShareClosed = new grpc::Method<global::Request, global::Reply>(
      grpc::MethodType.Unary,
      __ServiceName,
      "UnSubPhoneNetworkShareClosed",
      __Marshaller_Request,
      __Marshaller_Reply);

  /// <summary>Service descriptor</summary>
  public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
  {
    // Returns the first service in PCManagerRpcReflection's file descriptor; it describes PCWelink
    // only while this service is listed first there, because the index is fixed rather than looked
    // up by name.
    get { return global::PCManagerRpcReflection.Descriptor.Services[0]; }
  }

  /// <summary>Base class for server-side implementations of PCWelink</summary>
  [grpc::BindServiceMethod(typeof(PCWelink), "BindService")]
  public abstract partial class PCWelinkBase
  {
    /// <summary>
    /// Default handler. Each virtual method in PCWelinkBase fails with status Unimplemented and an
    /// empty detail string, so a subclass overrides each RPC it actually serves. One left alone is
    /// still bound by BindService and answers callers with that status.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> StartBleScan(global::Request request, grpc::ServerCallContext context)
    {
      // The exception is thrown before any Task exists; the gRPC runtime turns it into the call's
      // final status sent to the client.
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// StopBleScan handler; override it to return the Reply as a Task, since the runtime sends that
    /// result once the Task completes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> StopBleScan(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler. An override writes PhoneList items to responseStream, awaiting
    /// each write before starting the next, and the stream ends for the client when the returned
    /// Task completes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubBleScanResultById(global::Request request, grpc::IServerStreamWriter<global::PhoneList> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubBleScanResultById handler; it receives no reference to the open stream, so any link to
    /// it has to be kept by the implementing class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> UnSubBleScanResultById(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// BleConnectPhone handler, receiving the decoded ConnectRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> BleConnectPhone(global::ConnectRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// TearDown handler returning a Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> TearDown(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// GetConnectedDeviceInfo handler; the override supplies the CurrentPhone message sent back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::CurrentPhone> GetConnectedDeviceInfo(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// GetQRCodeInfo handler; the override supplies the QRCodeInfo result.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::QRCodeInfo> GetQRCodeInfo(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// DisposeQrCode handler returning a Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> DisposeQrCode(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// KeepAlive handler; without an override each KeepAlive call fails with Unimplemented like any
    /// other RPC.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> KeepAlive(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// StartCast handler returning a Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> StartCast(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// StopCast handler returning a Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> StopCast(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// SetShareNetworkState handler receiving NetworkShareStateRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> SetShareNetworkState(global::NetworkShareStateRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// PhoneConnectAnswers handler receiving PhoneConnectRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> PhoneConnectAnswers(global::PhoneConnectRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// GetAdapterState handler mapping an Adapter to its AdapterState.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::AdapterState> GetAdapterState(global::Adapter request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler for adapter state; items go to responseStream until the returned
    /// Task completes or the client cancels through context.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubAdapterStateChangeById(global::Request request, grpc::IServerStreamWriter<global::AdapterState> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubAdapterStateChangeById handler returning a Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> UnSubAdapterStateChangeById(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// OpenAdapter handler taking Adapter and returning Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> OpenAdapter(global::Adapter request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler for ScreenTccpEvent items, opened with an ExtendScreenRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubScreenTccpEvent(global::ExtendScreenRequest request, grpc::IServerStreamWriter<global::ScreenTccpEvent> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubScreenTccpEvent handler; it must return ExtendScreenReply, not Reply, to match its
    /// descriptor.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> UnSubScreenTccpEvent(global::ExtendScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler for ScreenResultEvent items, opened with an ExtendScreenRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubScreenEventType(global::ExtendScreenRequest request, grpc::IServerStreamWriter<global::ScreenResultEvent> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubScreenEventType handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> UnSubScreenEventType(global::ExtendScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// CreateScreen handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> CreateScreen(global::CreateScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// ResetScreenConfig handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> ResetScreenConfig(global::ResetScreenConfigRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// DestroyScreen handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> DestroyScreen(global::DestroyScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// RotationScreen handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> RotationScreen(global::RotationScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// PauseScreen handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> PauseScreen(global::PauseScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// ResumeScreen handler returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::ExtendScreenReply> ResumeScreen(global::ResumeScreenRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// SendBackupMessage handler taking BackupRequest and returning Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> SendBackupMessage(global::BackupRequest request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// GetWiFiDirectStatus handler returning WiFiDirectStatusReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::WiFiDirectStatusReply> GetWiFiDirectStatus(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler for WiFiDirectStatusChangedEvent items.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubWiFiDirectStatusChanged(global::Request request, grpc::IServerStreamWriter<global::WiFiDirectStatusChangedEvent> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubWiFiDirectStatusChanged handler returning Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> UnSubWiFiDirectStatusChanged(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// Server-streaming handler for PhoneNetworkShareClosedEvent items.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task SubPhoneNetworkShareClosed(global::Request request, grpc::IServerStreamWriter<global::PhoneNetworkShareClosedEvent> responseStream, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

    /// <summary>
    /// UnSubPhoneNetworkShareClosed handler, the last one bound by BindService.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::System.Threading.Tasks.Task<global::Reply> UnSubPhoneNetworkShareClosed(global::Request request, grpc::ServerCallContext context)
    {
      throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
    }

  }

  /// <summary>Client for PCWelink</summary>
  public partial class PCWelinkClient : grpc::ClientBase<PCWelinkClient>
  {
    /// <summary>Creates a new client for PCWelink</summary>
    /// <param name="channel">The channel to use to make remote calls.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public PCWelinkClient(grpc::ChannelBase channel) : base(channel)
    {
    }
    /// <summary>Creates a new client for PCWelink that uses a custom <c>CallInvoker</c>.</summary>
    /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public PCWelinkClient(grpc::CallInvoker callInvoker) : base(callInvoker)
    {
    }
    /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    protected PCWelinkClient() : base()
    {
    }
    /// <summary>Protected constructor to allow creation of configured clients.</summary>
    /// <param name="configuration">The client configuration.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    protected PCWelinkClient(ClientBaseConfiguration configuration) : base(configuration)
    {
    }

    /// <summary>
    /// Blocking convenience form. The optional headers, deadline and cancellation token are packed
    /// into one CallOptions and passed to the overload below, so both entry points behave alike; a
    /// null deadline sets none.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StartBleScan(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StartBleScan(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StartBleScan(global::Request request, grpc::CallOptions options)
    {
      // BlockingUnaryCall waits on the calling thread until the Reply arrives and throws
      // RpcException when the call ends with a non-OK status. The null argument is the host,
      // leaving the channel's own target in use.
      return CallInvoker.BlockingUnaryCall(__Method_StartBleScan, null, options, request);
    }
    /// <summary>
    /// Async convenience form, wrapping its arguments in CallOptions exactly as the blocking form
    /// does.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StartBleScanAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StartBleScanAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StartBleScanAsync(global::Request request, grpc::CallOptions options)
    {
      // AsyncUnaryCall returns at once; the returned object can be awaited for the Reply, and it
      // also gives access to response headers, the final status and trailers.
      return CallInvoker.AsyncUnaryCall(__Method_StartBleScan, null, options, request);
    }

    /// <summary>
    /// StopBleScan has the same four overloads as StartBleScan: blocking and async, each with loose
    /// arguments or a ready CallOptions.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StopBleScan(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StopBleScan(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StopBleScan(global::Request request, grpc::CallOptions options)
    {
      // Blocking send of StopBleScan through its own descriptor, so it reaches the StopBleScan
      // handler on the server.
      return CallInvoker.BlockingUnaryCall(__Method_StopBleScan, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StopBleScanAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StopBleScanAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StopBleScanAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_StopBleScan, null, options, request);
    }

    /// <summary>
    /// Subscription call: unlike the unary methods, it has no blocking form and no Async suffix,
    /// and it returns as soon as the call starts.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::PhoneList> SubBleScanResultById(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SubBleScanResultById(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::PhoneList> SubBleScanResultById(global::Request request, grpc::CallOptions options)
    {
      // The returned call's ResponseStream yields PhoneList items as the server writes them;
      // disposing the call object cancels the stream on the client side if it is still running.
      return CallInvoker.AsyncServerStreamingCall(__Method_SubBleScanResultById, null, options, request);
    }
    /// <summary>
    /// Unsubscribe is a separate unary RPC; callers still own and should dispose the streaming call
    /// object they got from SubBleScanResultById.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubBleScanResultById(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubBleScanResultById(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubBleScanResultById(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_UnSubBleScanResultById, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubBleScanResultByIdAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubBleScanResultByIdAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubBleScanResultByIdAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_UnSubBleScanResultById, null, options, request);
    }

    /// <summary>
    /// BleConnectPhone is the one client method taking ConnectRequest; the blocking form waits for
    /// the server's Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply BleConnectPhone(global::ConnectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return BleConnectPhone(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply BleConnectPhone(global::ConnectRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_BleConnectPhone, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> BleConnectPhoneAsync(global::ConnectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return BleConnectPhoneAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> BleConnectPhoneAsync(global::ConnectRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_BleConnectPhone, null, options, request);
    }

    /// <summary>
    /// TearDown, blocking form, waiting for the server's Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply TearDown(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return TearDown(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply TearDown(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_TearDown, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> TearDownAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return TearDownAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> TearDownAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_TearDown, null, options, request);
    }

    /// <summary>
    /// GetConnectedDeviceInfo returns the decoded CurrentPhone directly in the blocking form.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::CurrentPhone GetConnectedDeviceInfo(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetConnectedDeviceInfo(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::CurrentPhone GetConnectedDeviceInfo(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_GetConnectedDeviceInfo, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::CurrentPhone> GetConnectedDeviceInfoAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetConnectedDeviceInfoAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::CurrentPhone> GetConnectedDeviceInfoAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_GetConnectedDeviceInfo, null, options, request);
    }

    /// <summary>
    /// GetQRCodeInfo, blocking form returning QRCodeInfo.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::QRCodeInfo GetQRCodeInfo(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetQRCodeInfo(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::QRCodeInfo GetQRCodeInfo(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_GetQRCodeInfo, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::QRCodeInfo> GetQRCodeInfoAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetQRCodeInfoAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::QRCodeInfo> GetQRCodeInfoAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_GetQRCodeInfo, null, options, request);
    }

    /// <summary>
    /// DisposeQrCode, whose name keeps the server's spelling, as its descriptor does.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply DisposeQrCode(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DisposeQrCode(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply DisposeQrCode(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_DisposeQrCode, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> DisposeQrCodeAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DisposeQrCodeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> DisposeQrCodeAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_DisposeQrCode, null, options, request);
    }

    /// <summary>
    /// KeepAlive sent as a normal unary call; a deadline passed here limits only this call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply KeepAlive(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return KeepAlive(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply KeepAlive(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_KeepAlive, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> KeepAliveAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return KeepAliveAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> KeepAliveAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_KeepAlive, null, options, request);
    }

    /// <summary>
    /// StartCast, blocking form.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StartCast(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StartCast(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StartCast(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_StartCast, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StartCastAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StartCastAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StartCastAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_StartCast, null, options, request);
    }

    /// <summary>
    /// StopCast, blocking form.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StopCast(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StopCast(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply StopCast(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_StopCast, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StopCastAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return StopCastAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> StopCastAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_StopCast, null, options, request);
    }

    /// <summary>
    /// SetShareNetworkState takes a NetworkShareStateRequest rather than the plain Request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply SetShareNetworkState(global::NetworkShareStateRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SetShareNetworkState(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply SetShareNetworkState(global::NetworkShareStateRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_SetShareNetworkState, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> SetShareNetworkStateAsync(global::NetworkShareStateRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SetShareNetworkStateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> SetShareNetworkStateAsync(global::NetworkShareStateRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_SetShareNetworkState, null, options, request);
    }

    /// <summary>
    /// PhoneConnectAnswers takes a PhoneConnectRequest and waits for the Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply PhoneConnectAnswers(global::PhoneConnectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return PhoneConnectAnswers(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply PhoneConnectAnswers(global::PhoneConnectRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_PhoneConnectAnswers, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> PhoneConnectAnswersAsync(global::PhoneConnectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return PhoneConnectAnswersAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> PhoneConnectAnswersAsync(global::PhoneConnectRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_PhoneConnectAnswers, null, options, request);
    }

    /// <summary>
    /// GetAdapterState sends an Adapter and returns its AdapterState.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::AdapterState GetAdapterState(global::Adapter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetAdapterState(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::AdapterState GetAdapterState(global::Adapter request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_GetAdapterState, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::AdapterState> GetAdapterStateAsync(global::Adapter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetAdapterStateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::AdapterState> GetAdapterStateAsync(global::Adapter request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_GetAdapterState, null, options, request);
    }

    /// <summary>
    /// Adapter state subscription; the stream's items share the AdapterState type with
    /// GetAdapterState's single result.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::AdapterState> SubAdapterStateChangeById(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SubAdapterStateChangeById(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::AdapterState> SubAdapterStateChangeById(global::Request request, grpc::CallOptions options)
    {
      // Starts the stream through CallInvoker and returns without waiting for any item.
      return CallInvoker.AsyncServerStreamingCall(__Method_SubAdapterStateChangeById, null, options, request);
    }
    /// <summary>
    /// Unsubscribe counterpart for the adapter state stream, sending the same Request type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubAdapterStateChangeById(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubAdapterStateChangeById(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubAdapterStateChangeById(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_UnSubAdapterStateChangeById, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubAdapterStateChangeByIdAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubAdapterStateChangeByIdAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubAdapterStateChangeByIdAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_UnSubAdapterStateChangeById, null, options, request);
    }

    /// <summary>
    /// OpenAdapter sends an Adapter and returns the common Reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply OpenAdapter(global::Adapter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return OpenAdapter(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply OpenAdapter(global::Adapter request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_OpenAdapter, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> OpenAdapterAsync(global::Adapter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return OpenAdapterAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> OpenAdapterAsync(global::Adapter request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_OpenAdapter, null, options, request);
    }

    /// <summary>
    /// Screen TCCP subscription opened with an ExtendScreenRequest, streaming ScreenTccpEvent
    /// items.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::ScreenTccpEvent> SubScreenTccpEvent(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SubScreenTccpEvent(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::ScreenTccpEvent> SubScreenTccpEvent(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      // Returns the streaming call at once; items are read from its ResponseStream.
      return CallInvoker.AsyncServerStreamingCall(__Method_SubScreenTccpEvent, null, options, request);
    }
    /// <summary>
    /// Unsubscribe for the screen TCCP stream; it returns ExtendScreenReply, unlike the Reply of
    /// the other UnSub calls outside the screen group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply UnSubScreenTccpEvent(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubScreenTccpEvent(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply UnSubScreenTccpEvent(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_UnSubScreenTccpEvent, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> UnSubScreenTccpEventAsync(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubScreenTccpEventAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> UnSubScreenTccpEventAsync(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_UnSubScreenTccpEvent, null, options, request);
    }

    /// <summary>
    /// Second screen subscription, streaming ScreenResultEvent items for an ExtendScreenRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::ScreenResultEvent> SubScreenEventType(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SubScreenEventType(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::ScreenResultEvent> SubScreenEventType(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncServerStreamingCall(__Method_SubScreenEventType, null, options, request);
    }
    /// <summary>
    /// Unsubscribe for SubScreenEventType, returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply UnSubScreenEventType(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubScreenEventType(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply UnSubScreenEventType(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_UnSubScreenEventType, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> UnSubScreenEventTypeAsync(global::ExtendScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubScreenEventTypeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> UnSubScreenEventTypeAsync(global::ExtendScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_UnSubScreenEventType, null, options, request);
    }

    /// <summary>
    /// CreateScreen, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply CreateScreen(global::CreateScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return CreateScreen(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply CreateScreen(global::CreateScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_CreateScreen, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> CreateScreenAsync(global::CreateScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return CreateScreenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> CreateScreenAsync(global::CreateScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_CreateScreen, null, options, request);
    }

    /// <summary>
    /// ResetScreenConfig, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply ResetScreenConfig(global::ResetScreenConfigRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ResetScreenConfig(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply ResetScreenConfig(global::ResetScreenConfigRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_ResetScreenConfig, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> ResetScreenConfigAsync(global::ResetScreenConfigRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ResetScreenConfigAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> ResetScreenConfigAsync(global::ResetScreenConfigRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_ResetScreenConfig, null, options, request);
    }

    /// <summary>
    /// DestroyScreen, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply DestroyScreen(global::DestroyScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DestroyScreen(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply DestroyScreen(global::DestroyScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_DestroyScreen, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> DestroyScreenAsync(global::DestroyScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return DestroyScreenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> DestroyScreenAsync(global::DestroyScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_DestroyScreen, null, options, request);
    }

    /// <summary>
    /// RotationScreen, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply RotationScreen(global::RotationScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RotationScreen(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply RotationScreen(global::RotationScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_RotationScreen, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> RotationScreenAsync(global::RotationScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return RotationScreenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> RotationScreenAsync(global::RotationScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_RotationScreen, null, options, request);
    }

    /// <summary>
    /// PauseScreen, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply PauseScreen(global::PauseScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return PauseScreen(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply PauseScreen(global::PauseScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_PauseScreen, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> PauseScreenAsync(global::PauseScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return PauseScreenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> PauseScreenAsync(global::PauseScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_PauseScreen, null, options, request);
    }

    /// <summary>
    /// ResumeScreen, blocking form returning ExtendScreenReply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply ResumeScreen(global::ResumeScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ResumeScreen(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::ExtendScreenReply ResumeScreen(global::ResumeScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.BlockingUnaryCall(__Method_ResumeScreen, null, options, request);
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> ResumeScreenAsync(global::ResumeScreenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return ResumeScreenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::ExtendScreenReply> ResumeScreenAsync(global::ResumeScreenRequest request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_ResumeScreen, null, options, request);
    }

    /// <summary>
    /// 发送跟随备份信息
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply SendBackupMessage(global::BackupRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Packs the loose arguments into CallOptions and forwards to the blocking overload that
      // takes them.
      return SendBackupMessage(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 发送跟随备份信息
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply SendBackupMessage(global::BackupRequest request, grpc::CallOptions options)
    {
      // Blocks until the server's Reply to the BackupRequest arrives.
      return CallInvoker.BlockingUnaryCall(__Method_SendBackupMessage, null, options, request);
    }
    /// <summary>
    /// 发送跟随备份信息
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> SendBackupMessageAsync(global::BackupRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return SendBackupMessageAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 发送跟随备份信息
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> SendBackupMessageAsync(global::BackupRequest request, grpc::CallOptions options)
    {
      // Starts SendBackupMessage without blocking; await the result for the Reply.
      return CallInvoker.AsyncUnaryCall(__Method_SendBackupMessage, null, options, request);
    }

    /// <summary>
    /// 查询 wifi p2p 的状态
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::WiFiDirectStatusReply GetWiFiDirectStatus(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Forwards to the CallOptions overload of GetWiFiDirectStatus.
      return GetWiFiDirectStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 查询 wifi p2p 的状态
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::WiFiDirectStatusReply GetWiFiDirectStatus(global::Request request, grpc::CallOptions options)
    {
      // Blocks until WiFiDirectStatusReply arrives or the call fails with RpcException.
      return CallInvoker.BlockingUnaryCall(__Method_GetWiFiDirectStatus, null, options, request);
    }
    /// <summary>
    /// 查询 wifi p2p 的状态
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::WiFiDirectStatusReply> GetWiFiDirectStatusAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return GetWiFiDirectStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 查询 wifi p2p 的状态
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::WiFiDirectStatusReply> GetWiFiDirectStatusAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_GetWiFiDirectStatus, null, options, request);
    }

    /// <summary>
    /// 监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::WiFiDirectStatusChangedEvent> SubWiFiDirectStatusChanged(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Forwards to the CallOptions overload, which opens the stream.
      return SubWiFiDirectStatusChanged(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::WiFiDirectStatusChangedEvent> SubWiFiDirectStatusChanged(global::Request request, grpc::CallOptions options)
    {
      // Items arrive as WiFiDirectStatusChangedEvent, not as WiFiDirectStatusReply, the type that
      // the single query above returns.
      return CallInvoker.AsyncServerStreamingCall(__Method_SubWiFiDirectStatusChanged, null, options, request);
    }
    /// <summary>
    /// 取消监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubWiFiDirectStatusChanged(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubWiFiDirectStatusChanged(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 取消监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubWiFiDirectStatusChanged(global::Request request, grpc::CallOptions options)
    {
      // Sends the unsubscribe as a blocking unary call with the same Request type as the
      // subscription.
      return CallInvoker.BlockingUnaryCall(__Method_UnSubWiFiDirectStatusChanged, null, options, request);
    }
    /// <summary>
    /// 取消监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubWiFiDirectStatusChangedAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubWiFiDirectStatusChangedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 取消监听 wifi p2p 的结果
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubWiFiDirectStatusChangedAsync(global::Request request, grpc::CallOptions options)
    {
      return CallInvoker.AsyncUnaryCall(__Method_UnSubWiFiDirectStatusChanged, null, options, request);
    }

    /// <summary>
    /// 监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::PhoneNetworkShareClosedEvent> SubPhoneNetworkShareClosed(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      // Forwards to the CallOptions overload, which opens the stream.
      return SubPhoneNetworkShareClosed(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncServerStreamingCall<global::PhoneNetworkShareClosedEvent> SubPhoneNetworkShareClosed(global::Request request, grpc::CallOptions options)
    {
      // Returns the streaming call for PhoneNetworkShareClosedEvent items as soon as it starts.
      return CallInvoker.AsyncServerStreamingCall(__Method_SubPhoneNetworkShareClosed, null, options, request);
    }
    /// <summary>
    /// 取消监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubPhoneNetworkShareClosed(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubPhoneNetworkShareClosed(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 取消监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual global::Reply UnSubPhoneNetworkShareClosed(global::Request request, grpc::CallOptions options)
    {
      // Blocking unsubscribe for the network share closed stream.
      return CallInvoker.BlockingUnaryCall(__Method_UnSubPhoneNetworkShareClosed, null, options, request);
    }
    /// <summary>
    /// 取消监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubPhoneNetworkShareClosedAsync(global::Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
    {
      return UnSubPhoneNetworkShareClosedAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
    }
    /// <summary>
    /// 取消监听 手机端网络共享关闭事件
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public virtual grpc::AsyncUnaryCall<global::Reply> UnSubPhoneNetworkShareClosedAsync(global::Request request, grpc::CallOptions options)
    {
      // Async unsubscribe; the last of the 34 RPCs exposed by this client.
      return CallInvoker.AsyncUnaryCall(__Method_UnSubPhoneNetworkShareClosed, null, options, request);
    }
    /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    protected override PCWelinkClient NewInstance(ClientBaseConfiguration configuration)
    {
      // ClientBase calls this when it derives a client from a changed configuration, so the copy
      // keeps the PCWelinkClient type; a subclass would need its own override to keep its own
      // type.
      return new PCWelinkClient(configuration);
    }
  }

  /// <summary>Creates service definition that can be registered with a server</summary>
  /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  public static grpc::ServerServiceDefinition BindService(PCWelinkBase serviceImpl)
  {
    // Builds a definition pairing each descriptor with the matching handler of serviceImpl for a
    // server to register. Routing goes by each method's full name, so the order of these calls has
    // no effect. All 34 handlers are added whether overridden or not, so unoverridden ones answer
    // Unimplemented. A null serviceImpl makes this overload fail with an exception when the first
    // method group is turned into a delegate, unlike the binder overload below.
    return grpc::ServerServiceDefinition.CreateBuilder()
        .AddMethod(__Method_StartBleScan, serviceImpl.StartBleScan)
        .AddMethod(__Method_StopBleScan, serviceImpl.StopBleScan)
        .AddMethod(__Method_SubBleScanResultById, serviceImpl.SubBleScanResultById)
        .AddMethod(__Method_UnSubBleScanResultById, serviceImpl.UnSubBleScanResultById)
        .AddMethod(__Method_BleConnectPhone, serviceImpl.BleConnectPhone)
        .AddMethod(__Method_TearDown, serviceImpl.TearDown)
        .AddMethod(__Method_GetConnectedDeviceInfo, serviceImpl.GetConnectedDeviceInfo)
        .AddMethod(__Method_GetQRCodeInfo, serviceImpl.GetQRCodeInfo)
        .AddMethod(__Method_DisposeQrCode, serviceImpl.DisposeQrCode)
        .AddMethod(__Method_KeepAlive, serviceImpl.KeepAlive)
        .AddMethod(__Method_StartCast, serviceImpl.StartCast)
        .AddMethod(__Method_StopCast, serviceImpl.StopCast)
        .AddMethod(__Method_SetShareNetworkState, serviceImpl.SetShareNetworkState)
        .AddMethod(__Method_PhoneConnectAnswers, serviceImpl.PhoneConnectAnswers)
        .AddMethod(__Method_GetAdapterState, serviceImpl.GetAdapterState)
        .AddMethod(__Method_SubAdapterStateChangeById, serviceImpl.SubAdapterStateChangeById)
        .AddMethod(__Method_UnSubAdapterStateChangeById, serviceImpl.UnSubAdapterStateChangeById)
        .AddMethod(__Method_OpenAdapter, serviceImpl.OpenAdapter)
        .AddMethod(__Method_SubScreenTccpEvent, serviceImpl.SubScreenTccpEvent)
        .AddMethod(__Method_UnSubScreenTccpEvent, serviceImpl.UnSubScreenTccpEvent)
        .AddMethod(__Method_SubScreenEventType, serviceImpl.SubScreenEventType)
        .AddMethod(__Method_UnSubScreenEventType, serviceImpl.UnSubScreenEventType)
        .AddMethod(__Method_CreateScreen, serviceImpl.CreateScreen)
        .AddMethod(__Method_ResetScreenConfig, serviceImpl.ResetScreenConfig)
        .AddMethod(__Method_DestroyScreen, serviceImpl.DestroyScreen)
        .AddMethod(__Method_RotationScreen, serviceImpl.RotationScreen)
        .AddMethod(__Method_PauseScreen, serviceImpl.PauseScreen)
        .AddMethod(__Method_ResumeScreen, serviceImpl.ResumeScreen)
        .AddMethod(__Method_SendBackupMessage, serviceImpl.SendBackupMessage)
        .AddMethod(__Method_GetWiFiDirectStatus, serviceImpl.GetWiFiDirectStatus)
        .AddMethod(__Method_SubWiFiDirectStatusChanged, serviceImpl.SubWiFiDirectStatusChanged)
        .AddMethod(__Method_UnSubWiFiDirectStatusChanged, serviceImpl.UnSubWiFiDirectStatusChanged)
        .AddMethod(__Method_SubPhoneNetworkShareClosed, serviceImpl.SubPhoneNetworkShareClosed)
        .AddMethod(__Method_UnSubPhoneNetworkShareClosed, serviceImpl.UnSubPhoneNetworkShareClosed).Build();
  }

  /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the services binding logic.
  /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
  /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
  /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  public static void BindService(grpc::ServiceBinderBase serviceBinder, PCWelinkBase serviceImpl)
  {
    // Unlike the builder overload, this one tests serviceImpl for null and then passes a null
    // handler, so a binder can register all 34 descriptors without an implementation; otherwise
    // each handler is wrapped in the delegate type matching its call kind, UnaryServerMethod for
    // unary calls.
    serviceBinder.AddMethod(__Method_StartBleScan, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.StartBleScan));
    // Same pattern for StopBleScan; the delegate's type arguments must match the descriptor's
    // request and response types.
    serviceBinder.AddMethod(__Method_StopBleScan, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.StopBleScan));
    // Streaming RPCs use ServerStreamingServerMethod, whose handler receives the response stream
    // writer in addition to the request and context.
    serviceBinder.AddMethod(__Method_SubBleScanResultById, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Request, global::PhoneList>(serviceImpl.SubBleScanResultById));
    // Unary wrapper for the BLE scan unsubscribe.
    serviceBinder.AddMethod(__Method_UnSubBleScanResultById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.UnSubBleScanResultById));
    // BleConnectPhone is bound with ConnectRequest as its request type argument.
    serviceBinder.AddMethod(__Method_BleConnectPhone, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ConnectRequest, global::Reply>(serviceImpl.BleConnectPhone));
    serviceBinder.AddMethod(__Method_TearDown, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.TearDown));
    // GetConnectedDeviceInfo is bound with CurrentPhone as the response type argument.
    serviceBinder.AddMethod(__Method_GetConnectedDeviceInfo, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::CurrentPhone>(serviceImpl.GetConnectedDeviceInfo));
    // GetQRCodeInfo is bound with QRCodeInfo as the response type argument.
    serviceBinder.AddMethod(__Method_GetQRCodeInfo, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::QRCodeInfo>(serviceImpl.GetQRCodeInfo));
    serviceBinder.AddMethod(__Method_DisposeQrCode, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.DisposeQrCode));
    serviceBinder.AddMethod(__Method_KeepAlive, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.KeepAlive));
    serviceBinder.AddMethod(__Method_StartCast, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.StartCast));
    serviceBinder.AddMethod(__Method_StopCast, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.StopCast));
    // SetShareNetworkState is bound with NetworkShareStateRequest as its request type.
    serviceBinder.AddMethod(__Method_SetShareNetworkState, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NetworkShareStateRequest, global::Reply>(serviceImpl.SetShareNetworkState));
    // PhoneConnectAnswers is bound with PhoneConnectRequest as its request type.
    serviceBinder.AddMethod(__Method_PhoneConnectAnswers, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::PhoneConnectRequest, global::Reply>(serviceImpl.PhoneConnectAnswers));
    // GetAdapterState is bound with Adapter in and AdapterState out.
    serviceBinder.AddMethod(__Method_GetAdapterState, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Adapter, global::AdapterState>(serviceImpl.GetAdapterState));
    // Streaming wrapper for adapter state changes.
    serviceBinder.AddMethod(__Method_SubAdapterStateChangeById, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Request, global::AdapterState>(serviceImpl.SubAdapterStateChangeById));
    serviceBinder.AddMethod(__Method_UnSubAdapterStateChangeById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.UnSubAdapterStateChangeById));
    // OpenAdapter is bound with Adapter in and Reply out.
    serviceBinder.AddMethod(__Method_OpenAdapter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Adapter, global::Reply>(serviceImpl.OpenAdapter));
    // Streaming wrapper for ScreenTccpEvent items.
    serviceBinder.AddMethod(__Method_SubScreenTccpEvent, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::ExtendScreenRequest, global::ScreenTccpEvent>(serviceImpl.SubScreenTccpEvent));
    // Screen unsubscribe bound with ExtendScreenReply as its response type.
    serviceBinder.AddMethod(__Method_UnSubScreenTccpEvent, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ExtendScreenRequest, global::ExtendScreenReply>(serviceImpl.UnSubScreenTccpEvent));
    // Streaming wrapper for ScreenResultEvent items.
    serviceBinder.AddMethod(__Method_SubScreenEventType, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::ExtendScreenRequest, global::ScreenResultEvent>(serviceImpl.SubScreenEventType));
    serviceBinder.AddMethod(__Method_UnSubScreenEventType, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ExtendScreenRequest, global::ExtendScreenReply>(serviceImpl.UnSubScreenEventType));
    // From here to ResumeScreen, each screen operation is bound with its own request type and
    // ExtendScreenReply as its response.
    serviceBinder.AddMethod(__Method_CreateScreen, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::CreateScreenRequest, global::ExtendScreenReply>(serviceImpl.CreateScreen));
    serviceBinder.AddMethod(__Method_ResetScreenConfig, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ResetScreenConfigRequest, global::ExtendScreenReply>(serviceImpl.ResetScreenConfig));
    serviceBinder.AddMethod(__Method_DestroyScreen, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DestroyScreenRequest, global::ExtendScreenReply>(serviceImpl.DestroyScreen));
    serviceBinder.AddMethod(__Method_RotationScreen, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RotationScreenRequest, global::ExtendScreenReply>(serviceImpl.RotationScreen));
    serviceBinder.AddMethod(__Method_PauseScreen, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::PauseScreenRequest, global::ExtendScreenReply>(serviceImpl.PauseScreen));
    serviceBinder.AddMethod(__Method_ResumeScreen, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ResumeScreenRequest, global::ExtendScreenReply>(serviceImpl.ResumeScreen));
    // SendBackupMessage is bound with BackupRequest in and Reply out.
    serviceBinder.AddMethod(__Method_SendBackupMessage, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::BackupRequest, global::Reply>(serviceImpl.SendBackupMessage));
    // GetWiFiDirectStatus is bound with WiFiDirectStatusReply as its response type.
    serviceBinder.AddMethod(__Method_GetWiFiDirectStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::WiFiDirectStatusReply>(serviceImpl.GetWiFiDirectStatus));
    // Streaming wrapper for WiFiDirectStatusChangedEvent items.
    serviceBinder.AddMethod(__Method_SubWiFiDirectStatusChanged, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Request, global::WiFiDirectStatusChangedEvent>(serviceImpl.SubWiFiDirectStatusChanged));
    serviceBinder.AddMethod(__Method_UnSubWiFiDirectStatusChanged, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.UnSubWiFiDirectStatusChanged));
    // Streaming wrapper for PhoneNetworkShareClosedEvent items.
    serviceBinder.AddMethod(__Method_SubPhoneNetworkShareClosed, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Request, global::PhoneNetworkShareClosedEvent>(serviceImpl.SubPhoneNetworkShareClosed));
    // Last registration; this overload adds the same 34 methods as the builder overload.
    serviceBinder.AddMethod(__Method_UnSubPhoneNetworkShareClosed, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Request, global::Reply>(serviceImpl.UnSubPhoneNetworkShareClosed));
  }

}
#endregion
