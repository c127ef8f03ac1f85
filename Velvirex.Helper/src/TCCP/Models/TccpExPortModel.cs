/*
 * Lists the ports offered over TCCP; each entry pairs a port number with a service name and a
 * state value, all set through the PORT_INFO constructor.
 */
using System.Collections.Generic;

namespace Velvirex.Helper.TCCP.Models
{
    public class TccpExPortModel
    {
        public List<PORT_INFO> contents { get; set; }

        public class PORT_INFO
        {
            public PORT_INFO(int port, string servicename, int state)
            {
                this.port = port;
                this.servicename = servicename;
                this.state = state;
            }

            public int port { get; set; }
            public string servicename { get; set; }
            public int state { get; set; }
        }
    }
}
