/*
 * Builds and parses the TCCP frames exchanged over a data stream. RequestMaker and ResponeMaker
 * lay out a head, a version, a 4-byte big-endian length and then the fields that length counts,
 * ending with a CRC8 over everything between the length field and the CRC.
 * TccpCommonProtocolParser reads a 4-byte head from a BinaryReader and hands the rest of the frame
 * to the request or response parser, each of which expects version 1 and returns null on a
 * mismatch or an exception. MediaPortRequestParser reads a separate media frame layout and keeps a
 * static mismatch counter across calls. ReadBodyBytes is the chunked reader behind every body
 * read.
 */
using System;
using Velvirex.Dictionary;
using Velvirex.Helper.TCCP.Models;
using System.IO;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper.TCCP.Models.Local;

namespace Velvirex.Helper.TCCP
{
   /// <summary>
   /// Every member is static; apart from mediaType_error_count, each works only on caller-supplied
   /// arrays or on a BinaryReader already positioned at the field it reads first.
   /// </summary>
   public class TccpReceiverUtil
    {
        /// <summary>
        /// Counts consecutive media-type mismatches in MediaPortRequestParser; being static, one
        /// count is shared by every caller and reader, and a matching frame resets it to 0.
        /// </summary>
        private static int mediaType_error_count = 0;
        /// <summary>
        /// 公共 请求包最终格式制作
        /// </summary>
        /// <param name="requestCode">命令字</param>
        /// <param name="payload">数据体 json [" {"code":0} "] / 音频16进制 [传进去数据]</param>
        /// <returns> 返回制作的包 让数据通道发送 </returns>
        public static byte[] RequestMaker(byte[] requestCode, byte[] payload)
        {
            /// 包体定义
            byte[] header = TCCPConstant.TCCP_HEADER_BYTES;//协议头 标识 ［固定 写死 TCCP］
            byte[] version = TCCPConstant.TCCP_VERSION_BYTES;//协议版本
            byte[] len;
            byte[] requestCmd = requestCode; //命令字
            // The request id is the same 4 bytes for every outgoing request and is not derived
            // from any counter.
            byte[] reqId = new byte[] { 0x54, 0x43, 0x00, 0x00 };//请求ID [ 固定传 TC00]
            // Seconds since the Unix epoch, widened to 8 bytes big-endian; the request parser
            // copies this field out and only logs it.
            byte[] timestamp = ByteUtil.LongToBytes8BigEndian((System.Int64)DateTimeOffset.Now.ToUnixTimeSeconds());//时间戳
            byte[] body = payload;//数据体 【 jsonstr】
            byte[] crc = new byte[1];//校验 长度1
            // The length on the wire counts everything after the length field, including the CRC
            // byte, but not the head, the version or the length itself. Example: a 2-byte command
            // with a 10-byte payload gives 2 + 4 + 8 + 10 + 1 = 25.
            int bodyLen = (requestCmd.Length + reqId.Length + timestamp.Length + (body == null ? 0 : body.Length) + crc.Length);//整包长度
            len = ByteUtil.IntToBytes4BigEndian(bodyLen);//包长度
           
            // The frame size is the three prefix fields plus bodyLen; a null body contributes 0
            // bytes.
            byte[] result = new byte[header.Length + version.Length + len.Length + bodyLen];
            // o_result is the counted part minus its trailing CRC byte (24 bytes in the example
            // above), assembled on its own so that CRC8 runs over exactly the bytes it protects.
            byte[] o_result = new byte[bodyLen - 1];//用于验证crc
            int index = 0;

            System.Array.Copy(header, 0, result, index, header.Length);
            index += header.Length;

            System.Array.Copy(version, 0, result, index, version.Length);
            index += version.Length;

            System.Array.Copy(len, 0, result, index, len.Length);
            index += len.Length;

            // Fields go into o_result in wire order: command, request id, timestamp, then the
            // optional body; the request parser reads them back in this order and expects the
            // command to be 2 bytes.
            int crcLocalIndex = 0;
            System.Array.Copy(requestCmd, 0, o_result, crcLocalIndex, requestCmd.Length);
            crcLocalIndex += requestCmd.Length;

            System.Array.Copy(reqId, 0, o_result, crcLocalIndex, reqId.Length);
            crcLocalIndex += reqId.Length;

            System.Array.Copy(timestamp, 0, o_result, crcLocalIndex, timestamp.Length);
            crcLocalIndex += timestamp.Length;

            if (body != null) //存在body
            {
                System.Array.Copy(body, 0, o_result, crcLocalIndex, body.Length);
                crcLocalIndex += body.Length;
            }
            // Copies the checksummed part into the frame right after the length field; index then
            // advances by crcLocalIndex, which equals o_result.Length once every field is in.
            System.Array.Copy(o_result, 0, result, index, o_result.Length);
            index += crcLocalIndex;
            // The CRC covers only o_result, so the head, the version and the length are outside
            // it, and it becomes the last byte of the frame.
            crc[0] = CrcUtil.CRC8(o_result);

            System.Array.Copy(crc, 0, result, index, crc.Length);
            index += crc.Length;

            // Every field is logged on each call, the payload included, in hex.
            Log.DTccpCb("----- 组建请求报文 begin -----");
            Log.DTccpCb("header: {0}", ByteUtil.ByteArrayInHexString(header));
            Log.DTccpCb("version: {0}", ByteUtil.ByteArrayInHexString(version));
            Log.DTccpCb("body length: {0} {1}", ByteUtil.ByteArrayInHexString(len), bodyLen);
            Log.DTccpCb("request code: {0}", ByteUtil.ByteArrayInHexString(requestCmd));
            Log.DTccpCb("request id: {0}", ByteUtil.ByteArrayInHexString(reqId));
            Log.DTccpCb("timestamp: {0}", ByteUtil.ByteArrayInHexString(timestamp));
            Log.DTccpCb("payload: {0}", ByteUtil.ByteArrayInHexString(body));
            Log.DTccpCb("crc: {0}", crc[0]);
            Log.DTccpCb("----- 组建请求报文 end -----");
            return result;
        }//请求包生成

        /// <summary>
        /// 主要用于响应命令 下发制作包道普通数据通道
        /// </summary>
        public static byte[] ResponeMaker(int responseCode, byte[] payload, byte[] requestID)
        {
            // Responses use TCCP_RESP_HEADER_BYTES rather than the request head; the receiving
            // parser chooses its layout from this 4-byte head.
            byte[] header = TCCPConstant.TCCP_RESP_HEADER_BYTES;
            byte[] version = TCCPConstant.TCCP_VERSION_BYTES;//写死
            byte[] len; //长度
            // The result code is encoded by IntToBytes2, and the response parser reads this slot
            // as 2 bytes; every caller in TccpSenderUtil passes 200.
            byte[] respCode = ByteUtil.IntToBytes2(responseCode);
            byte[] respId = new byte[] { (byte)'T', (byte)'C', 0, 0 };//tc00
            // Only the first 2 bytes of requestID are copied and the other 2 stay zero, so
            // requestID must hold at least 2 bytes or Array.Copy throws. TccpSenderUtil passes
            // request-code constants here, so this slot echoes the code being answered, and the
            // response parser returns it as requestCodeBytes.
            byte[] reqId = new byte[4];//请求ID 和请求是同一个
            System.Array.Copy(requestID, 0, reqId, 0, 2); //请求只要前面2字节

            byte[] timestamp = ByteUtil.LongToBytes8BigEndian((System.Int64)DateTimeOffset.Now.ToUnixTimeSeconds());//时间戳 8字节
            byte[] body = payload;//数据体 【 jsonstr】
            byte[] crc = new byte[1];//校验 长度1
            // Counts the result code, both ids, the timestamp, the body and the CRC. Example: a
            // null payload with a 2-byte result code gives 2 + 4 + 4 + 8 + 0 + 1 = 19.
            int bodyLen = (respCode.Length + reqId.Length + respId.Length + timestamp.Length + (body == null ? 0 : body.Length) + crc.Length);//整包长度
            len = ByteUtil.IntToBytes4BigEndian(bodyLen);

            byte[] result = new byte[header.Length + version.Length + len.Length + bodyLen];
            byte[] o_result = new byte[bodyLen - 1];
            int index = 0;
            System.Array.Copy(header, 0, result, index, header.Length);
            index += header.Length;

            System.Array.Copy(version, 0, result, index, version.Length);
            index += version.Length;

            System.Array.Copy(len, 0, result, index, len.Length);
            index += len.Length;

            int crcLocalIndex = 0;
            // Wire order is result code, response id, request id, timestamp, body, which differs
            // from the order of the terms in bodyLen; the response parser reads these same
            // positions.
            System.Array.Copy(respCode, 0, o_result, crcLocalIndex, respCode.Length);
            crcLocalIndex += respCode.Length;

            System.Array.Copy(respId, 0, o_result, crcLocalIndex, respId.Length);
            crcLocalIndex += respId.Length;

            System.Array.Copy(reqId, 0, o_result, crcLocalIndex, reqId.Length);
            crcLocalIndex += reqId.Length;

            System.Array.Copy(timestamp, 0, o_result, crcLocalIndex, timestamp.Length);
            crcLocalIndex += timestamp.Length;

            if (body != null) //存在body
            {
                System.Array.Copy(body, 0, o_result, crcLocalIndex, body.Length);
                crcLocalIndex += body.Length;
            }
            System.Array.Copy(o_result, 0, result, index, o_result.Length);
            index += crcLocalIndex;
            // As in RequestMaker, the CRC covers only the bytes after the length field and is the
            // last byte of the frame.
            crc[0] = CrcUtil.CRC8(o_result);

            System.Array.Copy(crc, 0, result, index, crc.Length);
            index += crc.Length;

            Log.DTccpCb("----- 组建响应报文 begin -----");
            Log.DTccpCb("header: {0}", ByteUtil.ByteArrayInHexString(header));
            Log.DTccpCb("version: {0}", ByteUtil.ByteArrayInHexString(version));
            Log.DTccpCb("body length: {0} {1}", ByteUtil.ByteArrayInHexString(len), bodyLen);
            Log.DTccpCb("response code: {0}", ByteUtil.ByteArrayInHexString(respCode));
            Log.DTccpCb("response id: {0}", ByteUtil.ByteArrayInHexString(respId));
            Log.DTccpCb("request id: {0}", ByteUtil.ByteArrayInHexString(reqId));
            Log.DTccpCb("timestamp: {0}", ByteUtil.ByteArrayInHexString(timestamp));
            Log.DTccpCb("payload: {0}", ByteUtil.ByteArrayInHexString(body));
            Log.DTccpCb("crc: {0}", crc[0]);
            Log.DTccpCb("----- 组建响应报文 end -----");
            return result;
        }//响应包生成

        /// <summary>
        /// The comparison is left entirely to ByteUtil.IsByteArrayEqualForShorter, so that method
        /// decides how arrays of different lengths compare.
        /// </summary>
        public static bool IsRequestCodeMatch(byte[] requestCode, byte[] requestCodeDefined)
        {
            return ByteUtil.IsByteArrayEqualForShorter(requestCode, requestCodeDefined);
        }

        /// <summary>
        /// The 4-byte head is consumed even when it is unknown and null is returned. Any exception,
        /// for instance from a disposed reader, also yields null, so callers cannot tell a bad head
        /// from a failed read.
        /// </summary>
        public static TccpCommonRequestParseResult TccpCommonProtocolParser(BinaryReader br)
        {
            try
            {
                string head = ByteUtil.Bytes2String(br.ReadBytes(4));
                switch (head)
                {
                    case "TCCP":
                        return HandleTccpCommonRequestParser(br);
                    case "%%%%":
                        return HandleTccpCommonResponseParser(br);
                    default:

                        return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Expects the reader just past the "TCCP" head. It reads the version and the length, then
        /// length - 1 body bytes, so the CRC stays out of body and is read on its own afterwards.
        /// </summary>
        private static TccpCommonRequestParseResult HandleTccpCommonRequestParser(BinaryReader br)
        {
            try
            {
                byte[] versionBytes = br.ReadBytes(1);
                int version = versionBytes[0];
                // Only version 1 is accepted; any other value returns null with the version byte
                // consumed and the rest of the frame left in the stream.
                if (1 != version) //hardcode here
                {
                    Log.ETccpCb("tccp version not match {0}", version);
                    return null;
                }
                byte[] lengthBytes = br.ReadBytes(4);
                // The length is big-endian and, as RequestMaker writes it, includes the CRC byte.
                // A length of 0 makes ReadBodyBytes ask for -1 bytes, BinaryReader throws, and the
                // catch returns null.
                int length = ByteUtil.Bytes4ToIntBigEndian(lengthBytes);
                byte[] body = ReadBodyBytes(br, length - 1);
                // A shorter body means the stream ended before the frame did, and the frame is
                // dropped.
                if (body.Length != length - 1)
                {
                    Log.ETccpCb("tccp body length not match {0} {1}", body.Length, length);
                    return null;
                }
                int index = 0;
                byte[] commandByes = new byte[2];
                System.Array.Copy(body, index, commandByes, 0, commandByes.Length);
                index += commandByes.Length;

                byte[] msgIdBytes = new byte[4];
                System.Array.Copy(body, index, msgIdBytes, 0, msgIdBytes.Length);
                index += msgIdBytes.Length;

                byte[] timestampBytes = new byte[8];
                System.Array.Copy(body, index, timestampBytes, 0, timestampBytes.Length);
                index += timestampBytes.Length;

                // After the 2-byte command, the 4-byte id and the 8-byte timestamp, index is 14,
                // so the payload is length - 15 bytes. Example: length 25 gives a 10-byte payload;
                // a length below 15 makes a copy run short or the array size negative, which
                // throws and returns null.
                byte[] payloadBytes = new byte[length - index - 1];
                System.Array.Copy(body, index, payloadBytes, 0, payloadBytes.Length);
                index += payloadBytes.Length;

                string payload = ByteUtil.Bytes2String(payloadBytes);

                // The CRC is the byte that follows the body in the stream, read only after the
                // whole body has been taken.
                byte crcVal = br.ReadByte();

                // CRC8 runs over the same bytes RequestMaker checksummed, so for a frame built by
                // RequestMaker crcCal equals crcVal; both values are logged next to each other.
                var crcCal = CrcUtil.CRC8(body);

                Log.DTccpCb("----- 收到TCCP通用请求报文 begin -----");
                Log.DTccpCb("header: TCCP");
                Log.DTccpCb("version is {0} {1}", ByteUtil.ByteArrayInHexString(versionBytes), version);
                Log.DTccpCb("body length: {0} {1}", ByteUtil.ByteArrayInHexString(lengthBytes), length);
                Log.DTccpCb("body: {0}", ByteUtil.ConvertByteArrayToStringInHex(body, " ", true));
                Log.DTccpCb("request code: {0}", ByteUtil.ByteArrayInHexString(commandByes));
                Log.DTccpCb("request id: {0}", ByteUtil.ByteArrayInHexString(msgIdBytes));
                Log.DTccpCb("timestamp: {0}", ByteUtil.ByteArrayInHexString(timestampBytes));
                Log.DTccpCb("payload: {0}", ByteUtil.ByteArrayInHexString(payloadBytes));
                Log.DTccpCb("payload json: {0}", payload);
                Log.DTccpCb("crc: {0}", crcVal);
                Log.DTccpCb("crc 本地计算: {0}", crcCal);
                Log.DTccpCb("----- 收到TCCP通用请求报文 end -----");
                // Returns the 2-byte command and the payload decoded as a string, with true
                // marking a request; the message id and the timestamp are only logged.
                return new TccpCommonRequestParseResult(commandByes, payload, true);
            }
            catch (Exception e)
            {
                Log.D("HandleTccpCommonRequestParser error: {0}", e);
                return null;
            }

        }
        /// <summary>
        /// Expects the reader just past the "%%%%" head. Unlike the request parser, it reads the
        /// full length, CRC included, into body and takes the CRC from the last body byte.
        /// </summary>
        private static TccpCommonRequestParseResult HandleTccpCommonResponseParser(BinaryReader br)
        {
            try
            {
                byte[] versionBytes = br.ReadBytes(1);
                int version = versionBytes[0];
                if (1 != version) //hardcode here
                {
                    Log.ETccpCb("tccp version not match {0}", version);
                    return null;
                }
                byte[] lengthBytes = br.ReadBytes(4);
                int length = ByteUtil.Bytes4ToIntBigEndian(lengthBytes);
                // For a length of 0 this yields an empty body, which passes the length check; the
                // first copy below then throws and null is returned.
                var body = ReadBodyBytes(br, length);
                if (body.Length != length)
                {
                    Log.ETccpCb("tccp body length not match {0} {1}", body.Length, length);
                    return null;
                }

                int index = 0;
                byte[] resultCodeBytes = new byte[2];
                Array.Copy(body, index, resultCodeBytes, 0, resultCodeBytes.Length);
                index += resultCodeBytes.Length;

                byte[] responseIDBytes = new byte[4];
                Array.Copy(body, index, responseIDBytes, 0, responseIDBytes.Length);
                index += responseIDBytes.Length;

                // This 4-byte slot is the one ResponeMaker fills from its requestID argument: two
                // copied bytes followed by two zeros.
                byte[] requestCodeBytes = new byte[4];
                Array.Copy(body, index, requestCodeBytes, 0, requestCodeBytes.Length);
                index += requestCodeBytes.Length;

                byte[] timestampBytes = new byte[8];
                Array.Copy(body, index, timestampBytes, 0, timestampBytes.Length);
                index += timestampBytes.Length;

                // The fixed fields end at index 18 (2 + 4 + 4 + 8), so the payload is length - 19
                // bytes. Example: the 19-byte response that ResponeMaker builds with no payload
                // yields an empty payload, with the CRC at body[18].
                byte[] payloadBytes = new byte[length - index - 1];
                Array.Copy(body, index, payloadBytes, 0, payloadBytes.Length);
                index += payloadBytes.Length;

                string payload = ByteUtil.Bytes2String(payloadBytes);

                // The CRC is copied from the last body byte and only logged.
                byte[] crc = new byte[1];
                Array.Copy(body, index, crc, 0, crc.Length);

                Log.DTccpCb("----- 收到TCCP通用响应报文 begin -----");
                Log.DTccpCb("header: %%%%");
                Log.DTccpCb("version is {0} {1}", ByteUtil.ByteArrayInHexString(versionBytes), version);
                Log.DTccpCb("result code: {0}", ByteUtil.ByteArrayInHexString(resultCodeBytes));
                Log.DTccpCb("body length: {0} {1}", ByteUtil.ByteArrayInHexString(lengthBytes), length);
                Log.DTccpCb("request id: {0}", ByteUtil.ByteArrayInHexString(responseIDBytes));
                Log.DTccpCb("request code: {0}", ByteUtil.ByteArrayInHexString(requestCodeBytes));
                Log.DTccpCb("timestamp: {0}", ByteUtil.ByteArrayInHexString(timestampBytes));
                Log.DTccpCb("payload: {0}", ByteUtil.ByteArrayInHexString(payloadBytes));
                Log.DTccpCb("payload json: {0}", payload);
                Log.DTccpCb("crc: {0}", ByteUtil.ByteArrayInHexString(crc));
                Log.DTccpCb("----- 收到TCCP通用响应报文 end -----");
                // Returns the 4-byte request-code slot rather than the result code, with false
                // marking a response; the result code and the response id are only logged.
                return new TccpCommonRequestParseResult(requestCodeBytes, payload, false);
            }
            catch (Exception e)
            {
                Log.D("HandleTccpCommonResponseParser error: {0}", e);
                return null;
            }

        }//响应解析

        /// <summary>
        /// Parses the same response layout as HandleTccpCommonResponseParser from the same reader
        /// position, but wraps the payload string in a BleScoketModel built with 0 instead of
        /// returning a parse result.
        /// </summary>
        private static BleScoketModel BleScoketModelTccpCommonResponseParser(BinaryReader br)
        {
            try
            {
                byte[] versionBytes = br.ReadBytes(1);
                int version = versionBytes[0];
                if (1 != version) //hardcode here
                {
                    Log.ETccpCb("tccp version not match {0}", version);
                    return null;
                }
                byte[] lengthBytes = br.ReadBytes(4);
                int length = ByteUtil.Bytes4ToIntBigEndian(lengthBytes);
                var body = ReadBodyBytes(br, length);
                if (body.Length != length)
                {
                    Log.ETccpCb("tccp body length not match {0} {1}", body.Length, length);
                    return null;
                }

                int index = 0;
                byte[] resultCodeBytes = new byte[2];
                Array.Copy(body, index, resultCodeBytes, 0, resultCodeBytes.Length);
                index += resultCodeBytes.Length;

                byte[] responseIDBytes = new byte[4];
                Array.Copy(body, index, responseIDBytes, 0, responseIDBytes.Length);
                index += responseIDBytes.Length;

                byte[] requestCodeBytes = new byte[4];
                Array.Copy(body, index, requestCodeBytes, 0, requestCodeBytes.Length);
                index += requestCodeBytes.Length;

                byte[] timestampBytes = new byte[8];
                Array.Copy(body, index, timestampBytes, 0, timestampBytes.Length);
                index += timestampBytes.Length;

                // Same arithmetic as the response parser: the payload is length - 19 bytes, and
                // too short a length throws and returns null.
                byte[] payloadBytes = new byte[length - index - 1];
                Array.Copy(body, index, payloadBytes, 0, payloadBytes.Length);
                index += payloadBytes.Length;

                string payload = ByteUtil.Bytes2String(payloadBytes);

                byte[] crc = new byte[1];
                Array.Copy(body, index, crc, 0, crc.Length);

                Log.DTccpCb("----- 收到TCCP通用响应报文 begin -----");
                Log.DTccpCb("header: %%%%");
                Log.DTccpCb("version is {0} {1}", ByteUtil.ByteArrayInHexString(versionBytes), version);
                Log.DTccpCb("result code: {0}", ByteUtil.ByteArrayInHexString(resultCodeBytes));
                Log.DTccpCb("body length: {0} {1}", ByteUtil.ByteArrayInHexString(lengthBytes), length);
                Log.DTccpCb("request id: {0}", ByteUtil.ByteArrayInHexString(responseIDBytes));
                Log.DTccpCb("request code: {0}", ByteUtil.ByteArrayInHexString(requestCodeBytes));
                Log.DTccpCb("timestamp: {0}", ByteUtil.ByteArrayInHexString(timestampBytes));
                Log.DTccpCb("payload: {0}", ByteUtil.ByteArrayInHexString(payloadBytes));
                Log.DTccpCb("payload json: {0}", payload);
                Log.DTccpCb("crc: {0}", ByteUtil.ByteArrayInHexString(crc));
                Log.DTccpCb("----- 收到TCCP通用响应报文 end -----");
                return new BleScoketModel(0, payload);
            }
            catch (Exception e)
            {
                Log.D("HandleTccpCommonResponseParser error: {0}", e);
                return null;
            }

        }//响应解析

        /// <summary>
        /// requestCode 3个字节 用于确认是否为该请求
        /// </summary>
        public static byte[] MediaPortRequestParser(BinaryReader br, int mediaType)
        {
            // Media frames have their own layout: 1 type byte, a 4-byte big-endian timestamp, a
            // 4-byte big-endian length, 1 check byte, length body bytes and 1 CRC byte. Only the
            // body is returned; the other fields are logged or discarded.
            try
            {
                byte[] mediaTypeByte = br.ReadBytes(1);//控制是否为声音 还是什么 0是  
                Log.DTccp("media type is {0}", ByteUtil.ByteArrayInHexString(mediaTypeByte));
                // On a type mismatch it reads past the rest of that frame and returns null, so the
                // next frame starts aligned.
                if (ByteUtil.Byte1ToInt(mediaTypeByte) != mediaType)
                {
                    // With the post-increment, the first ten mismatches in a row (counts 0 to 9)
                    // are logged through ETccpCb and later ones through ETccp, until a matching
                    // frame resets the count.
                    if (mediaType_error_count++ < 10)
                    {
                        Log.ETccpCb("media type error, skip");
                    }
                    else
                    {
                        Log.ETccp("media type error, skip");
                    }
                    // Skips the 4-byte timestamp so that the next read is the length.
                    br.ReadBytes(4);
                    int skipLength = ByteUtil.Bytes4ToIntBigEndian(br.ReadBytes(4));
                    // With a non-negative length, the check byte, the body and the CRC are
                    // consumed; with a negative one, nothing past the length field is.
                    if (skipLength >= 0)
                    {
                        br.ReadBytes(1);
                        ReadBodyBytes(br, skipLength);
                        br.ReadBytes(1);
                    }
                    return null;
                }
                // A match resets the shared count, so the next run of mismatches again gets ten
                // ETccpCb entries.
                mediaType_error_count = 0;
                byte[] timestampBytes = br.ReadBytes(4);
                // The media timestamp is 4 bytes, unlike the 8-byte one in the common frames, and
                // is only logged.
                int ts = ByteUtil.Bytes4ToIntBigEndian(timestampBytes);
                Log.DTccp("ts is {0} {1}", ByteUtil.ByteArrayInHexString(timestampBytes), ts);//时间戳

                byte[] lengthBytes = br.ReadBytes(4);
                int length = ByteUtil.Bytes4ToIntBigEndian(lengthBytes);
                Log.DTccp("body length: {0} {1}", ByteUtil.ByteArrayInHexString(lengthBytes), length);

                // A negative length returns null after the type, the timestamp and the length have
                // been consumed; the check byte, the body and the CRC stay in the stream.
                if (length < 0)
                {
                    Log.ETccp("body length error, skip");
                    return null;
                }


                byte[] isCheckBytes = br.ReadBytes(1);
                Log.DTccp("isCheck {0}", ByteUtil.ByteArrayInHexString(isCheckBytes));
                // If the stream ends early, the body is shorter than length; both lengths are
                // logged and the short body is still returned.
                byte[] body = ReadBodyBytes(br, length);
                Log.ETccp("----- trace -----");
                Log.ETccp("实际length: {0}  目标length: {1}", body.Length, length);
                Log.ETccp("----- trace end -----");
                // The CRC byte is consumed and logged only.
                byte[] crc = br.ReadBytes(1); // 最后校验
                Log.DTccp("crc: {0}", ByteUtil.ByteArrayInHexString(crc));

                return body;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, and control falls through to the null
                // return below.
                Log.ETccp("MediaRequestParser fail: {0}", e.Message);
            }

            return null;
        }//媒体请求包解析

        /// <summary>
        /// 按块读取数据体，内存随实际收到的数据增长
        /// </summary>
        private static byte[] ReadBodyBytes(BinaryReader br, int length)
        {
            // Declared lengths up to 81920 bytes are read in one call, and larger ones in chunks
            // of at most that size. Example: 200000 is read as 81920, 81920 and 36160.
            const int chunkSize = 81920;
            // A negative length also takes this branch, and BinaryReader.ReadBytes throws for a
            // negative count; the callers' catch blocks turn that into null.
            if (length <= chunkSize)
            {
                return br.ReadBytes(length);
            }
            using (var ms = new MemoryStream())
            {
                int remaining = length;
                while (remaining > 0)
                {
                    byte[] chunk = br.ReadBytes(Math.Min(chunkSize, remaining));
                    // ReadBytes returns an empty array once the stream is at its end, so the loop
                    // stops and the result is shorter than length; callers detect this by
                    // comparing the lengths.
                    if (chunk.Length == 0)
                    {
                        break;
                    }
                    ms.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }
                return ms.ToArray();
            }
        }
    }
}
