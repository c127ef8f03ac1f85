/*
 * Bridges extended-screen control between a local socket peer and the screen library. Binary
 * commands arriving through LocalSocketClientHelper are decoded by command code and turned into
 * ExtendScreenLibHelper proxy calls. In the other direction, completion callbacks from that
 * library and request callbacks from TccpLibCallbackHelper are packed into ScreenResultEvent or
 * ScreenTccpEvent objects and sent back as UTF-8 JSON. Results go out under code 60009 and
 * library-raised requests under 60008. Context values read from commands are passed to the
 * library, and any ctx value a callback supplies is forwarded unchanged as Context. The
 * constructor wires both directions at once.
 */
using Newtonsoft.Json;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Velvirex.Helper.Socket.Models;
using ObreRen.Utils;
using VelroRen.Module.IPC;
using JsonUtil = Velvirex.Helper.JsonUtil;

namespace VelroRen.Module.TCCP
{
    /// <summary>
    /// 扩展屏命令。
    /// </summary>
    public class ExpandScreenCommand
    {
        /// <summary>
        /// Codes 60010 to 60015 select which payload layout HandleCommand reads, so the sender must
        /// use the same values and the same field layout.
        /// </summary>
        private const int CreateScreenCode = 60010;
        private const int ResetScreenConfigCode = 60011;
        private const int DestroyScreenCode = 60012;
        private const int RotateScreenCode = 60013;
        private const int PauseScreenCode = 60014;
        private const int ResumeScreenCode = 60015;
        /// <summary>
        /// Outgoing code for ScreenResultEvent messages built from ExtendScreenLibHelper callbacks.
        /// </summary>
        private const int ResultEvent = 60009;
        /// <summary>
        /// Outgoing code for ScreenTccpEvent messages built from TccpLibCallbackHelper request
        /// callbacks.
        /// </summary>
        private const int RequestEvent = 60008;

        /// <summary>
        /// 命令接收处理对象。
        /// </summary>
        public ExpandScreenCommand()
        {
            // The subscription is added to a shared singleton's event, so each constructed
            // instance adds another handler to the same event.
            LocalSocketClientHelper.Instance.OnCommandReceived += HandleCommand;
            // Callbacks are registered straight after subscribing, so library results and requests
            // are forwarded from construction onward.
            ESCommandCallbacks();
        }

        /// <summary>
        /// 扩展屏命令接收及处理。
        /// </summary>
        /// <param name="commandCode"></param>
        /// <param name="reader"></param>
        private void HandleCommand(int commandCode, BinaryReader reader)
        {
            // Fields are read in the exact order and width the sender wrote them, with
            // BinaryReader reading little-endian; one field of the wrong size shifts every later
            // field. An unknown code reaches default without reading anything, so its payload is
            // left unconsumed.
            switch (commandCode)
            {
                case CreateScreenCode:
                    // Create payload is three Int32, an Int64, a bool, an Int64 and a bool, 30
                    // bytes in all (4+4+4+8+1+8+1).
                    int resolutionWidth = reader.ReadInt32(); //分辨率宽
                    int resolutionHeight = reader.ReadInt32(); //分辨率高
                    int resolutionFps = reader.ReadInt32(); //fps
                    long qualityMode = reader.ReadInt64();//画质
                    bool isfirstUse = reader.ReadBoolean();//是否为首次打开
                    long requestId = reader.ReadInt64(); //请求的ID
                    bool extendMode = reader.ReadBoolean();//标记打开的虚拟屏幕是否为镜像模式
                    ObreRen.Utils.Log.D($"HandleCommand--CreateScreen: Width={resolutionWidth}, Height={resolutionHeight}, FPS={resolutionFps}, Quality={qualityMode},isfirstUse = {isfirstUse}, RequestId={requestId}");
                    // requestId is passed in the context position of the proxy call.
                    ExtendScreenLibHelper.Instance.CreateScreenProxy(resolutionWidth, resolutionHeight, resolutionFps, qualityMode, isfirstUse, requestId, extendMode);
                    break;

                case ResetScreenConfigCode:
                    // Unlike create, the reset payload starts with the screen ID: an Int64, three
                    // Int32, two Int64 and a bool, 37 bytes in all.
                    long resetId = reader.ReadInt64(); //ID
                    int resetWidth = reader.ReadInt32(); //分辨率宽?
                    int resetHeight = reader.ReadInt32(); //分辨率高?
                    int resetFps = reader.ReadInt32(); //FPS?
                    long resetQuality = reader.ReadInt64(); //画质
                    long resetContext = reader.ReadInt64(); //请求的ID
                    bool resetExtendMode = reader.ReadBoolean();//标记重置的虚拟屏幕是否为镜像模式
                    ObreRen.Utils.Log.D($"HandleCommand--ResetScreenConfig: ID={resetId}, Width={resetWidth}, Height={resetHeight}, FPS={resetFps}, Quality={resetQuality}, Context={resetContext},resetExtendMode={resetExtendMode}");
                    // A literal false fills the slot after quality, the same slot that create
                    // fills with isfirstUse.
                    ExtendScreenLibHelper.Instance.ResetScreenConfigProxy(resetId, resetWidth, resetHeight, resetFps, resetQuality, false, resetContext, resetExtendMode);
                    break;

                case DestroyScreenCode:
                    // Destroy, pause and resume payloads are each two Int64 values, ID then
                    // context, 16 bytes.
                    long destroyId = reader.ReadInt64(); //ID
                    long destroyContext = reader.ReadInt64(); //请求的ID
                    ObreRen.Utils.Log.D($"HandleCommand--DestroyScreen: ID={destroyId}, Context={destroyContext}");
                    ExtendScreenLibHelper.Instance.DestroyScreenProxy(destroyId, destroyContext);
                    break;

                case RotateScreenCode:
                    long rotateId = reader.ReadInt64(); //ID
                    // Rotate payload is an Int64 ID, an Int32 facing and an Int64 context, 20
                    // bytes. The facing value is passed on unchanged.
                    int rotateFacing = reader.ReadInt32(); //朝向
                    long rotateContext = reader.ReadInt64(); //请求的ID
                    ObreRen.Utils.Log.D($"HandleCommand--RotateScreen: ID={rotateId}, Facing={rotateFacing}, Context={rotateContext}");
                    ExtendScreenLibHelper.Instance.RotationScreenProxy(rotateId, rotateFacing, rotateContext);
                    break;

                case PauseScreenCode:
                    long pauseId = reader.ReadInt64(); //ID
                    long pauseContext = reader.ReadInt64(); //请求的ID
                    ObreRen.Utils.Log.D($"HandleCommand--PauseScreen: ID={pauseId}, Context={pauseContext}");
                    ExtendScreenLibHelper.Instance.PauseScreenProxy(pauseId, pauseContext);
                    break;

                case ResumeScreenCode:
                    long resumeId = reader.ReadInt64(); //ID
                    long resumeContext = reader.ReadInt64(); //请求的ID
                    ObreRen.Utils.Log.D($"HandleCommand--ResumeScreen: ID={resumeId}, Context={resumeContext}");
                    ExtendScreenLibHelper.Instance.ResumeScreenProxy(resumeId, resumeContext);
                    break;

                default:
                    // 未知命令处理
                    break;
            }
        }

        /// <summary>
        /// 注册底层命令回调函数。
        /// </summary>
        private void ESCommandCallbacks()
        {
            // Each listener below logs, builds an event holding only the fields its callback
            // supplies, and sends it through SendCommand. Fields it does not set are left unset.
            ExtendScreenLibHelper.Instance.OnPauseListener += (int result, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--Pause: Result={result}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.Pause,
                    Result = result,
                    Context = ctx,
                };
                // Example: a pause callback with result 0 and ctx 42 becomes EventType Pause,
                // Result 0, Context 42, sent under code 60009.
                SendCommand(ResultEvent, msg);
            };

            ExtendScreenLibHelper.Instance.OnResumeListener += (int result, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--Resume: Result={result}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.Resume,
                    Result = result,
                    Context = ctx,
                };
                SendCommand(ResultEvent, msg);
            };

            ExtendScreenLibHelper.Instance.OnRotateListener += (int result, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--Rotate: Result={result}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.Rotate,
                    Result = result,
                    Context = ctx,
                };
                SendCommand(ResultEvent, msg);
            };

            // The destroy listener receives only an ID, so only Id is set and Result and Context
            // are left unset.
            ExtendScreenLibHelper.Instance.OnDestoryListener += (long id) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--Destroy: ID={id}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.Destroy,
                    Id = id
                };
                SendCommand(ResultEvent, msg);
            };

            // The mode is reported as a bool in the lowercase extendMode member, unlike the int
            // ExtendMode member used in request events.
            ExtendScreenLibHelper.Instance.OnExtendModeListener += (bool isExtendMode) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--ExtendModeChange: extendMode={isExtendMode}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.ExtendModeChange,
                    extendMode = isExtendMode
                };
                SendCommand(ResultEvent, msg);
            };

            // Create is the only result here that carries a screen ID together with result and
            // context.
            ExtendScreenLibHelper.Instance.OnCreateScreenCallback += (int result, long id, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--CreateScreen: Result={result}, ID={id}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.CreateScreen,
                    Result = result,
                    Id = id,
                    Context = ctx,
                };
                SendCommand(ResultEvent, msg);
            };

            ExtendScreenLibHelper.Instance.OnResetScreenCallback += (int result, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--ResetScreen: Result={result}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.ResetScreen,
                    Result = result,
                    Context = ctx,
                };
                SendCommand(ResultEvent, msg);
            };

            // This callback is reported as ActiveDestroy, a different event type from the Destroy
            // event sent by OnDestoryListener, so the peer can tell the two sources apart.
            ExtendScreenLibHelper.Instance.OnDestroyScreenCallback += (int result, long ctx) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--ActiveDestroy: Result={result}, Context={ctx}");
                ScreenResultEvent msg = new()
                {
                    EventType = ScreenEventType.ActiveDestroy,
                    Result = result,
                    Context = ctx,
                };
                SendCommand(ResultEvent, msg);
            };

            // 请求重置扩展屏
            TccpLibCallbackHelper.Instance.OnRequestResetScreenCallback += () =>
            {
                // Requests raised by TccpLibCallbackHelper go out under 60008 as ScreenTccpEvent,
                // not as result events.
                ObreRen.Utils.Log.D("ESCommandCallbacks--RequestResetScreen");
                ScreenTccpEvent msg = new()
                {
                    EventType = ScreenTccpEventType.RequestReset
                };
                SendCommand(RequestEvent, msg);
            };

            // 请求销毁屏幕
            TccpLibCallbackHelper.Instance.OnRequestDestroyScreenCallback += (int id) =>
            {
                // This request carries an int ID, while screen IDs in incoming commands are Int64.
                // It is only relayed here and not acted on locally.
                ObreRen.Utils.Log.D($"ESCommandCallbacks--RequestDestroyScreen: ID={id}");
                ScreenTccpEvent msg = new()
                {
                    EventType = ScreenTccpEventType.RequestDestroy,
                    Id = id
                };
                SendCommand(RequestEvent, msg);
            };

            // 请求切换扩展屏状态
            TccpLibCallbackHelper.Instance.OnRequestToggleScreenCallback += (int id, int status, int reason) =>
            {
                // Status and reason are relayed exactly as received, with no interpretation here.
                ObreRen.Utils.Log.D($"ESCommandCallbacks--RequestToggleScreen: ID={id}, Status={status}, Reason={reason}");
                ScreenTccpEvent msg = new()
                {
                    EventType = ScreenTccpEventType.RequestToggle,
                    Id = id,
                    Status = status,
                    Reason = reason
                };
                SendCommand(RequestEvent, msg);
            };

            // 请求旋转扩展屏
            TccpLibCallbackHelper.Instance.OnRequestRotateScreenCallback += (int id, int orientation) =>
            {
                ObreRen.Utils.Log.D($"ESCommandCallbacks--RequestRotateScreen: ID={id}, Orientation={orientation}");
                ScreenTccpEvent msg = new()
                {
                    EventType = ScreenTccpEventType.RequestRotate,
                    Id = id,
                    Orientation = orientation
                };
                SendCommand(RequestEvent, msg);
                // Rotate is the only request that is both relayed and applied locally. After
                // sending, the rotation is started directly with the requested orientation and a
                // fixed context value of 1 instead of a peer-supplied request ID.
                ExtendScreenLibHelper.Instance.RotationScreenProxy(id, orientation, 1);
            };

            // 请求打开扩展屏
            TccpLibCallbackHelper.Instance.OnRequestExtendedScreenCallback += (int resolutionWidth, int resolutionHeight, int orientation, int resolutionFps, int qualityMode, int extendMode) =>
            {
                // The open request is only relayed: no screen is created here, and extendMode
                // arrives as an int rather than the bool used in create commands.
                ObreRen.Utils.Log.D($"ESCommandCallbacks--RequestExtendedScreen: Width={resolutionWidth}, Height={resolutionHeight}, Orientation={orientation}, FPS={resolutionFps}, Quality={qualityMode},extendMode={extendMode}");
                ScreenTccpEvent msg = new()
                {
                    EventType = ScreenTccpEventType.RequestOpen,
                    ResolutionWidth = resolutionWidth,
                    ResolutionHeight = resolutionHeight,
                    Orientation = orientation,
                    ResolutionFps = resolutionFps,
                    QualityMode = qualityMode,
                    ExtendMode = extendMode
                };
                SendCommand(RequestEvent, msg);
            };
        }

        /// <summary>
        /// 给远程扩展屏客户端发送命令。
        /// </summary>
        /// <param name="commandCode"></param>
        /// <param name="data"></param>
        private void SendCommand(int commandCode, object data)
        {
            // Every event from both directions passes through here: the object is serialized to
            // JSON, encoded as UTF-8, and the bytes are handed to the socket helper under the
            // given code.
            string jsonData = JsonUtil.Serialize(data);
            byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonData);
            LocalSocketClientHelper.Instance.SendCommand(commandCode, jsonBytes);
        }

    }
}
