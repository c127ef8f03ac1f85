/*
 * Request parameters that carry only a list of string keys.
 */
using System.Collections.Generic;

namespace Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels
{
    public class Params
    {
        public List<string> keys { get; set; }
    }
}
