/*
 * Data model that pairs a protocol version with a list of service entries; each entry has a
 * service name and an ability version that defaults to 0.
 */
using System.Collections.Generic;

namespace ObreRen.Module.TCCP.Models
{
    /// <summary>
    /// 拓展应用交互abiltiyid在此设置
    /// </summary>
    public class TccpExAbilityModel
    {
        public int protocolVersion;
        /// <summary>
        /// Nothing initializes this here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<ServiceName> contents { get; set; }

        public class ServiceName
        {
            public ServiceName(string servicename, int abilityVersion = 0)
            {
                this.servicename = servicename;
                this.abilityVersion = abilityVersion;
            }
            public string servicename { get; set; }
            public int abilityVersion { get; set; }
        }
    }
}
