// Stands in for Microsoft.Web.Administration (ServerManager, ApplicationPools): pools kept in the Metabase XML file.
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode { Integrated = 0, Classic = 1 }

    public class ServerManager
    {
        readonly List<ApplicationPool> changed = new List<ApplicationPool>();
        public ApplicationPoolCollection ApplicationPools => new ApplicationPoolCollection(this);

        internal ApplicationPool Track(ApplicationPool pool) { changed.Add(pool); return pool; }

        /// <summary>
        /// Only pools fetched through the indexer of this manager are written, each through its own
        /// DirectoryEntry, unlike the library, which commits all pending changes to the IIS
        /// configuration.
        /// </summary>
        public void CommitChanges()
        {
            foreach (var pool in changed) pool.Entry.CommitChanges();
        }
    }

    public class ApplicationPoolCollection
    {
        readonly ServerManager manager;
        internal ApplicationPoolCollection(ServerManager manager) { this.manager = manager; }

        public ApplicationPool this[string name]
        {
            get
            {
                var entry = new DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + name);
                return entry.SchemaClassName == null ? null : manager.Track(new ApplicationPool(entry));
            }
        }
    }

    public class ApplicationPool
    {
        internal readonly DirectoryEntry Entry;
        internal ApplicationPool(DirectoryEntry entry) { Entry = entry; }

        public string ManagedRuntimeVersion { get => (string)Entry.Properties["ManagedRuntimeVersion"].Value; set => Entry.Properties["ManagedRuntimeVersion"].Value = value; }
        public ManagedPipelineMode ManagedPipelineMode
        {
            get => (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), (string)Entry.Properties["ManagedPipelineMode"].Value ?? "Integrated");
            set => Entry.Properties["ManagedPipelineMode"].Value = value.ToString();
        }
    }
}
