/*
 * Three nested shapes describe a phone-list reply. PhonelistModel holds a flag, a message and a
 * Ret, whose data is a list of DataItem entries with model, series, brand and image fields, plus a
 * dataVersion number.
 */
namespace Velvirex.Framework.Moduel
{


    using System.Collections.Generic;

    public class DataItem
    {
        public string model { get; set; }
        public string series { get; set; }
        public string modelId { get; set; }
        public string imageUrl { get; set; }
        public string brand { get; set; }
    }

    public class Ret
    {
        public List<DataItem> data { get; set; }
        public int dataVersion { get; set; }
    }

    public class PhonelistModel
    {
        public int flag { get; set; }
        public string msg { get; set; }
        public Ret ret { get; set; }
    }

}
