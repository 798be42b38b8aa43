// Stands in for the IIS metabase: sites, virtual folders and application pools kept in one XML file
// (its place: env var IIS_METABASE, else appSetting IIS_METABASE, else metabase.xml beside the program).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;

namespace System.DirectoryServices
{
    internal static class Metabase
    {
        static string FilePath =>
            Environment.GetEnvironmentVariable("IIS_METABASE") ?? ConfigurationManager.AppSettings["IIS_METABASE"]
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "metabase.xml");

        internal static XmlDocument Load()
        {
            var doc = new XmlDocument();
            // Unlike real IIS, nothing is read from the server here; when the file is missing, a
            // built-in tree holding only the web service, its version info and an empty AppPools
            // key is returned.
            if (File.Exists(FilePath)) { doc.Load(FilePath); return doc; }
            doc.LoadXml("<Metabase><Key Name='W3SVC' Class='IIsWebService'><Key Name='INFO' Class='IIsWebInfo' MajorIISVersionNumber='10'/>"
                + "<Key Name='AppPools' Class='IIsApplicationPools'/></Key></Metabase>");
            return doc;
        }

        internal static void Save(XmlDocument doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            doc.Save(FilePath);
        }

        // path: "IIS://host/W3SVC/1/root" -> key element; null when missing and cls == null
        internal static XmlElement Find(XmlDocument doc, string path, string cls = null)
        {
            XmlElement node = doc.DocumentElement;
            foreach (var part in Parts(path))
            {
                var next = node.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => string.Equals(e.GetAttribute("Name"), part, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    if (cls == null) return null;
                    next = doc.CreateElement("Key");
                    next.SetAttribute("Name", part);
                    next.SetAttribute("Class", cls);
                    node.AppendChild(next);
                }
                node = next;
            }
            return node;
        }

        internal static string[] Parts(string path) =>
            path.Substring(path.IndexOf("://", StringComparison.Ordinal) + 3).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
    }
}
