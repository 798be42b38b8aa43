// Stands in for System.DirectoryServices.DirectoryEntry on IIS:// paths (only the members the Setup calls), over Metabase.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        internal readonly Dictionary<string, object> Pending = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string schemaClass;

        public DirectoryEntry(string path) { Path = path; }
        internal DirectoryEntry(string path, string cls) { Path = path; schemaClass = cls; }

        public string Path { get; }
        public string Name => Path.Substring(Path.LastIndexOf('/') + 1);
        public string SchemaClassName => schemaClass ?? Metabase.Find(Metabase.Load(), Path)?.GetAttribute("Class");
        public DirectoryEntries Children => new DirectoryEntries(this);
        public PropertyCollection Properties => new PropertyCollection(this);

        public void CommitChanges()
        {
            var doc = Metabase.Load();
            var node = Metabase.Find(doc, Path, schemaClass ?? "IIsObject");
            foreach (var p in Pending) node.SetAttribute(p.Key, Convert.ToString(p.Value));
            Pending.Clear();
            Metabase.Save(doc);
        }

        public object Invoke(string methodName, params object[] args)
        {
            // Only AppCreate is handled, and its arguments are ignored, so the application is
            // always marked in-process (AppIsolated 0); in the real call, the flag chooses between
            // in-process and isolated.
            if (methodName != "AppCreate") throw new NotSupportedException(methodName);
            Pending["AppRoot"] = "/LM/" + string.Join("/", Metabase.Parts(Path));
            Pending["AppIsolated"] = 0;
            CommitChanges();
            return null;
        }

        internal object Read(string name)
        {
            if (Pending.TryGetValue(name, out var v)) return v;
            var node = Metabase.Find(Metabase.Load(), Path);
            return node != null && node.HasAttribute(name) ? node.GetAttribute(name) : null;
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        readonly DirectoryEntry parent;
        internal DirectoryEntries(DirectoryEntry parent) { this.parent = parent; }

        public DirectoryEntry Add(string name, string schemaClassName) => new DirectoryEntry(parent.Path + "/" + name, schemaClassName);

        public IEnumerator GetEnumerator()
        {
            var node = Metabase.Find(Metabase.Load(), parent.Path);
            var children = node == null ? Enumerable.Empty<XmlElement>() : node.ChildNodes.OfType<XmlElement>();
            return children.Select(e => new DirectoryEntry(parent.Path + "/" + e.GetAttribute("Name"), e.GetAttribute("Class"))).ToList().GetEnumerator();
        }
    }

    public class PropertyCollection
    {
        readonly DirectoryEntry entry;
        internal PropertyCollection(DirectoryEntry entry) { this.entry = entry; }
        public PropertyValueCollection this[string propertyName] => new PropertyValueCollection(entry, propertyName);
    }

    public class PropertyValueCollection
    {
        readonly DirectoryEntry entry;
        readonly string name;
        internal PropertyValueCollection(DirectoryEntry entry, string name) { this.entry = entry; this.name = name; }

        public object Value { get => entry.Read(name); set => entry.Pending[name] = value; }
        /// <summary>
        /// Any index reads or writes the one Value, unlike the real collection, which keeps a
        /// separate item at each index.
        /// </summary>
        public object this[int index] { get => Value; set => Value = value; }
    }
}
