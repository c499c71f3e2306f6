// Stand-in for WMI's System.Management, which Mono doesn't implement: only the members that
// User.LoggedInUserName calls. It answers queries on Win32_ComputerSystem from this machine.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management {
    public class ManagementBaseObject {
        readonly Dictionary<string, object?> properties;

        internal ManagementBaseObject(Dictionary<string, object?> properties) {
            this.properties = properties;
        }

        public object? this[string propertyName] => properties[propertyName];
    }

    public class ManagementObject : ManagementBaseObject {
        internal ManagementObject(Dictionary<string, object?> properties) : base(properties) { }
    }

    public class ManagementObjectCollection {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(objects.GetEnumerator());

        public class ManagementObjectEnumerator : IDisposable {
            List<ManagementObject>.Enumerator enumerator;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator enumerator) {
                this.enumerator = enumerator;
            }

            public ManagementBaseObject Current => enumerator.Current;

            public bool MoveNext() => enumerator.MoveNext();

            public void Dispose() => enumerator.Dispose();
        }
    }

    public class ManagementObjectSearcher : IDisposable {
        readonly string queryString;

        public ManagementObjectSearcher(string queryString) {
            this.queryString = queryString;
        }

        /// <summary>
        /// "SELECT … FROM Win32_ComputerSystem" gives one object with this machine's UserName; any
        /// other class gives none.
        /// </summary>
        public ManagementObjectCollection Get() {
            var objects = new List<ManagementObject>();
            var match = Regex.Match(queryString, @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (match.Success && match.Groups[1].Value.Equals("Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase)) {
                objects.Add(new ManagementObject(new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase) {
                    ["UserName"] = Environment.MachineName + "\\" + Environment.UserName
                }));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose() { }
    }
}
