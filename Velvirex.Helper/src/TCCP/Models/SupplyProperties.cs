/*
 * Keeps shared state about the phone currently linked to the PC and about the PC's own connection
 * state, and builds JSON replies when the PC asks for phone properties by name. Property lookups
 * use reflection on CurrentPhone, so a requested name must exactly match one of its public
 * property names. Instance gives a lazily created shared object, though the public constructor
 * also allows separate objects with their own state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels;

namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// 补充属性类，与共享中心类似
    /// </summary>
    public class SupplyProperties
    {
        /// <summary>
        /// 当前连接PC手机的信息
        /// </summary>
        public CurrentPhone currentPhone = new CurrentPhone();
        /// <summary>
        /// PC状态
        /// </summary>
        public PCConnectStatus pcConnectStatus = new PCConnectStatus();

        #region 单例模式
        private static SupplyProperties _instance = null;
        private static readonly object obj = new object();
        public SupplyProperties()
        {
        }

        /// <summary>
        /// 单例获取SupplyProperties类
        /// </summary>
        public static SupplyProperties Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SupplyProperties();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// 让PC获取属性时打包字符串
        /// </summary>
        public string GetJsonCurrentPhoneProperties(string id, List<string> objectParams, string method)
        {
            // Example: for ["phoneIp", "port"] each value is wrapped as { propertiesName = value
            // }, so the JSON holds two "propertiesName" keys that the loop below renames to
            // phoneIp and port in turn.
            List<object> properties = new List<object>();
            //获取本机属性
            foreach (var objectParam in objectParams)
            {
                properties.Add(GetCurrentPhoneProperties(objectParam));
            }

            //打包objParams对象
            ObjectParams objectParamobj = new ObjectParams();
            objectParamobj.property = properties;
            //存储总回复类
            string json = JsonUtil.Serialize(new PropertiesReplyModel()
            {
                id = id,
                time = JsonUtil.GetTimeStamp(),
                objectParams = objectParamobj,
                method = method
            });
            //替换返回属性值为属性名
            Regex regex = new Regex("propertiesName");
            foreach (var objectParam in objectParams)
            {
                // Each pass replaces only the first remaining match, so names land in request
                // order; this depends on the serialized properties keeping list order and on no
                // earlier text, such as a string value, containing "propertiesName".
                json = regex.Replace(json, objectParam, 1);
            }
            return json;
        }

        /// <summary>
        /// 获取当前安卓手机的属性
        /// </summary>
        public List<object> GetCurrentPhoneProperties(List<string> objectParams)
        {
            // Unlike GetJsonCurrentPhoneProperties, this method returns objects that still carry
            // the member name propertiesName.
            List<object> properties = new List<object>();
            //准备回复的值
            foreach (var objectParam in objectParams)
            {
                properties.Add(GetCurrentPhoneProperties(objectParam));
            }
            //==========================以上全部为准备构造JSON对象==================================//
            return properties;
        }

        /// <summary>
        /// 获取当前安卓手机的属性
        /// </summary>
        public object GetCurrentPhoneProperties(string propertiesName)
        {
            // The anonymous member is always called propertiesName, whatever was requested;
            // GetJsonCurrentPhoneProperties puts the real name in later.
            return new
            {
                propertiesName = GetCurrentPhoneValue(propertiesName)
            };
        }

        /// <summary>
        /// GetProperty matches public instance properties case-sensitively. An unknown name gives
        /// null, so the GetValue call throws NullReferenceException and the catch passes it on,
        /// which makes one bad name fail the whole reply.
        /// </summary>
        private object GetCurrentPhoneValue(string PropertyName)
        {
            //返回给PC的值 
            try
            {
                //利用反射获取属性的值
                var propertyValue = typeof(CurrentPhone).GetProperty(PropertyName).GetValue(currentPhone, null);
                if (propertyValue == null) return null;
                return propertyValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 与PC的连接状态
        /// </summary>
        public class PCConnectStatus
        {
            /// <summary>
            /// PC是否忙碌
            /// </summary>
            public volatile bool isPCBusy;
            /// <summary>
            /// 判断睡眠未连接
            /// </summary>
            public volatile bool isPCSleep;
            /// <summary>
            /// PC处于扫码连接界面
            /// </summary>
            public volatile bool isPCManagerInQRPage;
            /// <summary>
            /// PC端ssid，默认用于测试
            /// </summary>
            public string ssid = "123456";

            /// <summary>
            /// The "123456" initializer is always overwritten here; Random.Next's upper bound is
            /// exclusive, so the suffix runs from 10000 to 99998, giving names like
            /// DIRECT-pc-52031.
            /// </summary>
            public PCConnectStatus()
            {
                Random random = new Random();
                ssid = "DIRECT-pc-" + random.Next(10000, 99999);
            }
        }


        public class CurrentPhone
        {
            /// <summary>
            /// 手机连接方式，0直板，1横向折叠，2纵向折叠，3平板
            /// </summary>
            private PCConnectDeviceType phone;
            /// <summary>
            /// 手机IP
            /// </summary>
            public string phoneIp { get; set; }
            /// <summary>
            /// 品牌名
            /// </summary>
            public string brandName { get; set; }
            /// <summary>
            /// 设备名
            /// </summary>
            public string deviceName { get; set; }
            /// <summary>
            /// 端口
            /// </summary>
            public int port { get; set; }
            /// <summary>
            /// mac
            /// </summary>
            public string mac { get; set; }
            /// <summary>
            /// 机型编号
            /// </summary>
            public string modelId { get; set; }
            /// <summary>
            /// wifidirect自行生成的设备id
            /// </summary>
            public string wifiDeviceId { get; set; }
            /// <summary>
            /// 连接方式
            /// </summary>
            public string connectType { get; set; }
            /// <summary>
            /// wifi状态
            /// </summary>
            public string connectStatus { get; set; }
            /// <summary>
            /// 是否正在投屏中
            /// </summary>
            public bool isCasting { get; set; }
            /// <summary>
            /// 已用大小
            /// </summary>
            public long usedSize { get; set; }
            /// <summary>
            /// 安卓跑来的文件总大小
            /// </summary>
            public long totalSize { get; set; }
            /// <summary>
            /// 能力列表
            /// </summary>
            public List<TccpExAbilityModel.ServiceName> contents { get;set; }

            /// <summary>
            /// 手机连接方式
            /// </summary>
            public PCConnectDeviceType phoneType
            {
                // phoneType wraps the private field phone, so reflection finds phoneType, not
                // phone.
                get { return phone; }
                set { phone = value; }
            }

            /// <summary>
            /// 平板是否锁屏
            /// </summary>
            public bool isRecDisplaylock { get; set; }

            /// <summary>
            /// Strings start empty rather than null and contents starts as an empty list, so
            /// lookups of unset values return "" or an empty list instead of null; port, usedSize
            /// and totalSize start at 0.
            /// </summary>
            public CurrentPhone()
            {
                phoneIp = "";
                brandName = "";
                deviceName = "";
                mac = "";
                modelId = "";
                connectType = "";
                wifiDeviceId = "";
                connectStatus = "";
                contents = new List<TccpExAbilityModel.ServiceName>() { };
            }
        }

        /// <summary>
        /// PC手机连接设备枚举
        /// </summary>
        public enum PCConnectDeviceType
        {
            //直板
            Straightplate,
            //横折
            FoldHorizon,
            //纵折
            FoldVertical,
            //平板
            Pad,
            //ConnectCore 中的同一类设备名
            Phonetypestraightplate = Straightplate,
            /// <summary>
            /// An alias shares the value of the name it is set to: Phone and Phonetypestraightplate
            /// are 0, and Tablet is 3. Enum.ToString on a shared value may give any of its names,
            /// so compare these by value, not by string.
            /// </summary>
            Phonetypefoldhorizon = FoldHorizon,
            Phonetypefoldvertical = FoldVertical,
            Phone = Straightplate,
            Tablet = Pad,
            /// <summary>
            /// Implicit values continue from the previous member, so TabletPhone is 4, CoolLine 5,
            /// AirCast 6 and Unknown 7.
            /// </summary>
            TabletPhone,
            //BLE 广播中的设备类型
            CoolLine,
            AirCast,
            Unknown,
            //TCCP 交换能力/SDK 端口中的设备类型
            NONE,
            /// <summary>
            /// Continuing the count, NONE is 8, POCKET 9, ROLLABLE 10 and FOLD 11.
            /// </summary>
            POCKET,
            ROLLABLE,
            FOLD
        }
    }
}
