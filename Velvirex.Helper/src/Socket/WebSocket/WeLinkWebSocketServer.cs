/*
 * Runs a small TCP server on its own thread. It accepts connections on every local interface at
 * the given port and serves each one on a thread-pool task. The header block of each connection is
 * read first. If it asks for a WebSocket upgrade, the server answers the handshake, registers the
 * connection under a new GUID session id, raises OnOpen and then parses frames, raising OnMessage
 * for each complete message and answering pings and close frames; any other request is handed to
 * HttpRequestEventAsync. Send and GetClientIp look sessions up in the shared concurrent
 * dictionary, and every outgoing frame is written under one semaphore shared by all sessions. Stop
 * must be called only after Start, because it joins the server thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.Helper;

namespace Velvirex.Helper.Socket.WebSocket
{
    public class WeLinkWebSocketServer
    {
        const string TAG = "WS";
        private TcpListener _listener;
        private Thread _serverThread;
        /// <summary>
        /// Set true by the server thread and cleared by Stop from another thread; volatile lets the
        /// accept loop see the cleared value.
        /// </summary>
        private volatile bool _isRunning;
        /// <summary>
        /// Entries are added after the handshake and removed when that session's read loop ends, so
        /// Send and GetClientIp see only live sessions.
        /// </summary>
        private ConcurrentDictionary<string, TcpClient> clients = new ConcurrentDictionary<string, TcpClient>();
        private int _port;
        /// <summary>
        /// Arguments are the session id, the complete reassembled message and its length, which
        /// always equals the array length.
        /// </summary>
        public event Action<string, byte[], int> OnMessage;
        public event Action<string> OnOpen;
        public event Action<string> OnClose;
        /// <summary>
        /// One permit shared by all sessions, so frame writes are serialized server-wide, not per
        /// connection.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Receives the still-open stream and the full header text of a non-WebSocket request; the
        /// connection closes once the returned task completes, so any response must be written
        /// before then.
        /// </summary>
        public event Func<NetworkStream, string, Task> HttpRequestEventAsync;
        /// <summary>
        /// First argument is the status: 1 once listening, 0 after Stop, and -1 if the loop ends
        /// while still marked running; the second is the port.
        /// </summary>
        public event Action<int, int> ServerStatusChangeEvent;
        public WeLinkWebSocketServer(int port)
        {
            _port = port;
        }

        /// <summary>
        /// Returns immediately; binding happens on the new thread, so success or failure shows up
        /// only through ServerStatusChangeEvent.
        /// </summary>
        public void Start()
        {
            _serverThread = new Thread(new ThreadStart(RunServer));
            _serverThread.Start();
        }

        private void RunServer()
        {
            _isRunning = true;
            try
            {
                // Disposes a listener left from an earlier run before binding the port again.
                if (_listener != null)
                {
                    StopListener();
                }
                _listener = new TcpListener(IPAddress.Any, _port);
                _listener.Start();
                ServerStatusChangeEvent?.Invoke(1, _port);
                while (_isRunning)
                {
                    try
                    {
                        // Blocks until a client connects; when Stop stops the listener this call
                        // fails, and the cleared _isRunning then ends the loop.
                        var client = _listener.AcceptTcpClient();
                        // Not awaited, so accepting continues while each client is served
                        // concurrently.
                        Task.Run(() => HandleClientAsync(client));
                    }
                    catch (SocketException ex)
                    {
                        Log.ETag(TAG, $"SocketException: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ETag(TAG, $"Server error: {ex.Message}");
            }
            finally
            {
                // Example: if the port is already in use, Start throws, the outer catch logs it,
                // _isRunning is still true, and -1 is reported.
                if (_isRunning)
                {
                    ServerStatusChangeEvent?.Invoke(-1, _port);
                }
                else
                {
                    ServerStatusChangeEvent?.Invoke(0, _port);
                }
            }
        }

        public void Stop()
        {
            // Cleared before the listener is stopped, so the accept failure this causes ends the
            // loop instead of waiting for another client.
            _isRunning = false;
            StopListener();
            // Waits until the server thread has exited and raised its status event.
            _serverThread.Join();
            Log.DTag(TAG, "WebSocket Server stopped.");
        }

        public async Task Send(string sessionId, string message)
        {
            if (clients.TryGetValue(sessionId, out TcpClient client) && client.Connected)
            {
                var stream = client.GetStream();
                byte[] response = Encoding.UTF8.GetBytes(message);
                // Sent as one unfragmented text frame.
                await SendWebSocketMessageAsync(stream, 0x01, response);
                return;
            }
            else
            {
                // The first argument becomes the exception's ParamName; callers sending to an
                // unknown or closed session must catch this.
                throw new ArgumentNullException("WebSocketServer Send Error", $"Session {sessionId} not found or disconnected.");
            }
        }

        public string GetClientIp(string sessionId)
        {
            if (clients.TryGetValue(sessionId, out TcpClient client) && client.Connected)
            {
                // Yields null when the remote endpoint is not an IPEndPoint.
                return (client.Client.RemoteEndPoint as IPEndPoint)?.Address.ToString();
            }
            throw new ArgumentException($"Session {sessionId} not found or disconnected.");
        }
        /// <summary>
        /// Failures are logged rather than thrown, and _listener keeps its value if Stop throws.
        /// </summary>
        private void StopListener()
        {
            try
            {
                _listener?.Stop();
                _listener = null;
            }
            catch (Exception e)
            {

                Log.DTag(TAG, $"Failed to stop listener: {e.Message}");
            }
        }
        private async Task HandleClientAsync(TcpClient client)
        {
            // The using block disposes the stream and the finally block closes the client, so the
            // connection ends whichever path the request takes.
            using (NetworkStream stream = client.GetStream())
            {
                byte[] buffer = new byte[1024];
                try
                {
                    // Reads until the header terminator appears or the peer closes; e.g. a
                    // 1500-byte header first fills 1024 bytes, then the buffer doubles to 2048 and
                    // the rest is read into it.
                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
                    int totalRead = bytesRead;
                    // Decodes every byte read so far, not just the latest chunk, so a terminator
                    // split across two reads is still found.
                    while (bytesRead > 0 && Encoding.UTF8.GetString(buffer, 0, totalRead).IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    {
                        if (totalRead == buffer.Length)
                            Array.Resize(ref buffer, buffer.Length * 2);
                        bytesRead = await stream.ReadAsync(buffer, totalRead, buffer.Length - totalRead);
                        totalRead += bytesRead;
                    }
                    string request = Encoding.UTF8.GetString(buffer, 0, totalRead);
                    // 判断是否为HTTP请求
                    if (request.Contains("Upgrade: websocket"))
                    {
                        // WebSocket 握手
                        await HandleWebSocketHandshakeAsync(stream, request);

                        // WebSocket 通信
                        await HandleWebSocketCommunicationAsync(client, stream);
                    }
                    else
                    {
                        // HTTP 请求处理
                        if (HttpRequestEventAsync != null)
                        {
                            // Awaited so the stream stays open until the handler is done; with no
                            // subscriber the request gets no response and the connection is simply
                            // closed.
                            await HttpRequestEventAsync(stream, request);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.ETag(TAG, $"Communication error: {ex.Message}");
                    Console.WriteLine($"Error: {ex.Message}");
                }
                finally
                {
                    client.Close();
                }
            }
        }

        private async Task HandleWebSocketHandshakeAsync(NetworkStream stream, string request)
        {
            // 从请求中提取Sec-WebSocket-Key
            var regex = new Regex("Sec-WebSocket-Key: (.*)");
            var matches = regex.Match(request);
            // The capture runs to the end of the line and also takes the trailing \r, which Trim
            // removes.
            string webSocketKey = matches.Groups[1].Value.Trim();

            // 生成 WebSocket 响应
            string secWebSocketAccept = Convert.ToBase64String(
                System.Security.Cryptography.SHA1.Create().ComputeHash(
                    Encoding.UTF8.GetBytes(webSocketKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));

            // The accept value above is the Base64 of the SHA-1 of the key joined with the
            // protocol's fixed GUID, which the client recomputes to check the upgrade; the blank
            // line ends the headers, and from then on the stream carries frames.
            string response = "HTTP/1.1 101 Switching Protocols\r\n" +
                              "Upgrade: websocket\r\n" +
                              "Connection: Upgrade\r\n" +
                              "Sec-WebSocket-Accept: " + secWebSocketAccept + "\r\n\r\n";

            byte[] responseData = Encoding.UTF8.GetBytes(response);
            await stream.WriteAsync(responseData, 0, responseData.Length);
        }
        private async Task HandleWebSocketCommunicationAsync(TcpClient client, NetworkStream stream)
        {
            // A fresh GUID for each connection; the session can be used with Send before OnOpen
            // fires.
            string sessionId = Guid.NewGuid().ToString();
            clients[sessionId] = client;
            OnOpen?.Invoke(sessionId);
            // Holds unparsed bytes across reads, counted by bytesInBuffer; each frame must fit
            // wholly within these 4096 bytes.
            byte[] buffer = new byte[4096];
            int bytesInBuffer = 0;
            // Accumulates fragments until a frame with FIN set completes the message.
            byte[] messageBuffer = null;
            try
            {
                while (client.Connected)
                {
                    try
                    {
                        // Appends after any partial frame left over from the previous read.
                        int bytesRead = await stream.ReadAsync(buffer, bytesInBuffer, buffer.Length - bytesInBuffer);
                        if (bytesRead == 0)
                            return; // Connection closed
                        bytesInBuffer += bytesRead;
                        int offset = 0;
                        // Each pass parses one frame; when a frame is incomplete, offset is
                        // rewound to the frame's start and parsing waits for more bytes.
                        while (offset < bytesInBuffer)
                        {
                            // 检查是否有足够的数据
                            if (bytesInBuffer - offset < 2)
                                break; // Wait for more data to read the header
                                       // 解析 FIN 和操作码
                            int frameStart = offset;
                            // First byte: FIN is bit 0x80 and the opcode is the low four bits;
                            // e.g. 0x81 is a final text frame.
                            bool fin = (buffer[offset] & 0x80) != 0;
                            var opCode = (byte)(buffer[offset] & 0x0F);
                            offset++;
                            // 提取负载长度（处理掩码和长度逻辑）
                            bool mask = (buffer[offset] & 0x80) != 0;
                            // Second byte: mask bit 0x80 and a 7-bit length, where 126 or 127
                            // means a 2- or 8-byte extended length follows.
                            int payloadLength = buffer[offset] & 0x7F;
                            offset++;
                            // 处理扩展负载长度
                            if (payloadLength == 126)
                            {
                                if (bytesInBuffer - offset < 2)
                                {
                                    offset = frameStart;
                                    break; // Wait for more data
                                }
                                // The length arrives high byte first, and the swap lets
                                // BitConverter read it on a little-endian host; e.g. 0x01 0x2C
                                // becomes 300.
                                payloadLength = BitConverter.ToUInt16(new byte[] { buffer[offset + 1], buffer[offset] }, 0);
                                offset += 2;
                            }
                            else if (payloadLength == 127)
                            {
                                if (bytesInBuffer - offset < 8)
                                {
                                    offset = frameStart;
                                    break; // Wait for more data
                                }
                                long extendedLength = BitConverter.ToInt64(new byte[] { buffer[offset + 7], buffer[offset + 6], buffer[offset + 5], buffer[offset + 4], buffer[offset + 3], buffer[offset + 2], buffer[offset + 1], buffer[offset] }, 0);
                                // Checked while still a long, so the cast below cannot overflow; a
                                // negative length or one above 4096 ends the session.
                                if (extendedLength < 0 || extendedLength > buffer.Length)
                                {
                                    Log.ETag(TAG, $"Frame length {extendedLength} exceeds buffer size.");
                                    return;
                                }
                                payloadLength = (int)extendedLength;
                                offset += 8;
                            }
                            // 帧必须能完整放入缓冲区
                            if (offset - frameStart + (mask ? 4 : 0) + payloadLength > buffer.Length)
                            {
                                // Example: a masked frame with a 2-byte extended length needs 8
                                // bytes for header and key, so its payload can be at most 4088
                                // bytes.
                                Log.ETag(TAG, $"Frame length {payloadLength} exceeds buffer size.");
                                return;
                            }
                            // 检查是否有足够的数据来处理负载
                            if (bytesInBuffer - offset < (mask ? 4 : 0) + payloadLength)
                            {
                                offset = frameStart;
                                break; // Wait for more data
                            }
                                       // 解掩码（如果需要）
                            byte[] maskingKey = new byte[4];
                            if (mask)
                            {
                                Array.Copy(buffer, offset, maskingKey, 0, 4);
                                offset += 4;
                            }
                            byte[] payloadData = new byte[payloadLength];
                            Array.Copy(buffer, offset, payloadData, 0, payloadLength);
                            offset += payloadLength;
                            if (mask)
                            {
                                for (int i = 0; i < payloadLength; i++)
                                {
                                    // Each byte is XORed with key byte i mod 4; e.g. 0x41 with key
                                    // byte 0x37 gives 0x76.
                                    payloadData[i] ^= maskingKey[i % 4];
                                }
                            }
                            // 处理消息片段
                            switch (opCode)
                            {
                                // A continuation frame with no message in progress starts a new
                                // one.
                                case 0x0: // 连续帧
                                    if (messageBuffer != null)
                                    {
                                        byte[] combined = new byte[messageBuffer.Length + payloadData.Length];
                                        Buffer.BlockCopy(messageBuffer, 0, combined, 0, messageBuffer.Length);
                                        Buffer.BlockCopy(payloadData, 0, combined, messageBuffer.Length, payloadData.Length);
                                        messageBuffer = combined;
                                    }
                                    else
                                    {
                                        messageBuffer = payloadData;
                                    }
                                    if (fin)
                                    {
                                        // Not awaited, but the called method contains no await, so
                                        // OnMessage subscribers finish here before the next frame
                                        // is parsed; their exceptions go into the discarded task,
                                        // not the catch below.
                                        EchoWebSocketMessageAsync(sessionId, stream, messageBuffer, messageBuffer.Length);
                                        messageBuffer = null;
                                    }
                                    break;
                                case 0x1: // 文本帧：OpCode = 0x1
                                case 0x2: // 二进制帧：OpCode = 0x2
                                    // A text or binary frame that arrives while fragments are
                                    // pending is appended to them instead of starting a new
                                    // message.
                                    if (messageBuffer == null)
                                    {
                                        messageBuffer = payloadData; // 单帧
                                    }
                                    else
                                    { // 在有连续帧的情况下：
                                        byte[] combined = new byte[messageBuffer.Length + payloadData.Length];
                                        Buffer.BlockCopy(messageBuffer, 0, combined, 0, messageBuffer.Length);
                                        Buffer.BlockCopy(payloadData, 0, combined, messageBuffer.Length, payloadData.Length);
                                        messageBuffer = combined;
                                    }
                                    // 如果是最后一帧，处理消息
                                    if (fin)
                                    {
                                        // Both branches deliver messages the same way, so
                                        // subscribers cannot tell text from binary.
                                        if (opCode == 0x1)
                                        {
                                            EchoWebSocketMessageAsync(sessionId, stream, messageBuffer, messageBuffer.Length); // 回显消息
                                        }
                                        else if (opCode == 0x2)
                                        {
                                            EchoWebSocketMessageAsync(sessionId, stream, messageBuffer, messageBuffer.Length); // 回显二进制消息
                                        }
                                        // 这里清除缓冲区
                                        messageBuffer = null;
                                    }
                                    break;
                                case 0x8: // 关闭帧
                                    // Replies with a close frame before closing; returning then
                                    // runs the finally cleanup.
                                    await SendCloseFrameAsync(sessionId, stream);
                                    client.Close();
                                    return;
                                case 0x9: // Ping 帧：客户端发送Ping，自动回应Pong
                                    // Not awaited, and the pong echoes the ping's payload; pong
                                    // frames and other opcodes match no case and are dropped.
                                    SendPongAsync(stream, payloadData, payloadLength);
                                    break;
                            }
                        }
                        // 移动剩余数据到缓冲区的起始位置
                        if (offset > 0)
                        {
                            // Moves the bytes of an incomplete frame to the front; e.g. with 10
                            // bytes buffered and offset 6, 4 bytes move to index 0 and
                            // bytesInBuffer becomes 4.
                            Array.Copy(buffer, offset, buffer, 0, bytesInBuffer - offset);
                            bytesInBuffer -= offset;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.ETag(TAG, $"Communication error: {ex.Message}");
                        // Any read or parse error ends the session.
                        return; // Exit on error
                    }
                }
            }
            finally
            {
                // The session is removed before OnClose fires, so a subscriber that calls Send for
                // it gets an exception.
                stream.Close();
                client.Close();
                clients.TryRemove(sessionId, out _);
                OnClose?.Invoke(sessionId);
            }
        }

        private async Task EchoWebSocketMessageAsync(string sessionId, NetworkStream stream, byte[] payloadData, int payloadLength)
        {
            // Runs synchronously and always returns a completed task.
            OnMessage?.Invoke(sessionId, payloadData, payloadLength);
        }

        private async Task SendWebSocketMessageAsync(NetworkStream stream, byte opCode, byte[] payloadData)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream), "Stream cannot be null.");
            }

            if (payloadData == null)
            {
                throw new ArgumentNullException(nameof(payloadData), "Payload data cannot be null.");
            }

            int payloadLength = payloadData.Length;
            byte[] response;
            // Server frames are unmasked, final and unfragmented; the shortest length encoding is
            // chosen.
            if (payloadLength <= 125)
            {
                response = new byte[2 + payloadLength];
                response[0] = (byte)(0x80 | opCode); // FIN bit set + op code
                response[1] = (byte)payloadLength; // Payload length
                Array.Copy(payloadData, 0, response, 2, payloadLength);
            }
            else if (payloadLength <= 65535)
            {
                // Example: a 300-byte text payload gets the header 0x81 0x7E 0x01 0x2C.
                response = new byte[4 + payloadLength];
                response[0] = (byte)(0x80 | opCode);
                response[1] = 126;
                response[2] = (byte)((payloadLength >> 8) & 0xFF);
                response[3] = (byte)(payloadLength & 0xFF);
                Array.Copy(payloadData, 0, response, 4, payloadLength);
            }
            else
            {
                response = new byte[10 + payloadLength];
                response[0] = (byte)(0x80 | opCode);
                response[1] = 127;
                for (int i = 0; i < 8; i++)
                {
                    response[2 + i] = (byte)(((long)payloadLength >> (8 * (7 - i))) & 0xFF);
                }
                Array.Copy(payloadData, 0, response, 10, payloadLength);
            }
            // Only the write is guarded; building the frame above runs concurrently.
            await _semaphore.WaitAsync();
            try
            {
                await stream.WriteAsync(response, 0, response.Length);
            }
            finally
            {
                _semaphore.Release();
            }
        }
        private async Task SendCloseFrameAsync(string sessionId, NetworkStream stream)
        {
            try
            {
                // 关闭帧：OpCode 0x8
                byte[] closePayload = new byte[2];
                closePayload[0] = 0x03; // 1000：正常关闭
                closePayload[1] = 0xE8;
                await SendWebSocketMessageAsync(stream, 0x8, closePayload);
            }
            catch (Exception ex)
            {
                // Send failures are logged, so the caller still closes the client and the session
                // cleanup still runs.
                Log.ETag(TAG, $"Error sending close frame for session {sessionId}: {ex.Message}");
            }
        }
        private async Task SendPongAsync(NetworkStream stream, byte[] pingPayload, int payloadLength)
        {
            await SendWebSocketMessageAsync(stream, 0xA, pingPayload);  // Pong 帧回送
        }
    }
}
