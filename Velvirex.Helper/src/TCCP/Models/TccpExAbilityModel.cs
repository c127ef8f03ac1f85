/*
 * Lists service abilities exchanged over TCCP: a protocol version plus one name and ability
 * version per service.
 */
using System.Collections.Generic;

namespace Velvirex.Helper.TCCP.Models
{
    public class TccpExAbilityModel
    {
        public int protocolVersion;

        public List<ServiceName> contents { get; set; }

        public class ServiceName
        {
            /// <summary>
            /// abilityVersion defaults to 0 when only a name is given.
            /// </summary>
            public ServiceName(string servicename, int abilityVersion = 0)
            {
                this.servicename = servicename;
                this.abilityVersion = abilityVersion;
            }

            public string servicename
            {
                get;set;
            }

            public int abilityVersion
            {
                get; set;
            }
        }
    }
}
