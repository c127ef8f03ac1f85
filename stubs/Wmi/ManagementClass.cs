// Stand-in for WMI (System.Management.ManagementClass, ManagementObjectSearcher and their instances):
// no WMI provider is here, so a class or query has no instances and the callers take their "nothing
// found" branch.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass
    {
        public ManagementClass(string path)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(new List<ManagementObject>());
        }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(new List<ManagementObject>());
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public int Count => instances.Count;

        public IEnumerator<ManagementObject> GetEnumerator() => instances.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName] => properties[propertyName];
    }
}
