/*
 * Holds an editable plugin description (a name, its iterations and each iteration's dependency
 * files) and converts it to and from JSON. Reading works top-down. PluginDef.BuildFromJSON parses
 * its own level and passes each iteration's raw JSON to PluginIteration.BuildFromJSON, which does
 * the same for each dependency through PluginDependency.BuildFromJSON. Writing happens in one pass
 * in PluginDef.ToJSON, which fills the nested Raw classes and rewrites each stored path into a
 * relative layout under the plugin name. An edited flag, changed only through SetEdited and
 * SetSaved, marks unsaved changes in the ToString text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Unity.Plugins
{
    public class PluginDef
    {
        private string m_name;

        /// <summary>
        /// Nothing here sets this flag automatically, so callers must call SetEdited after a change
        /// and SetSaved after writing.
        /// </summary>
        private bool m_edited = false;

        private List<PluginIteration> m_iterations = new List<PluginIteration>();

        public bool Edited
        {
            get { return m_edited; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Returns the live list, so callers add and remove iterations on it directly.
        /// </summary>
        public List<PluginIteration> Iterations
        {
            get { return m_iterations; }
        }

        /// <summary>
        /// Each read builds a fresh instance, so two reads never share state.
        /// </summary>
        public static PluginDef New
        {
            get {
                PluginDef def = new PluginDef();
                def.Name = "New Plugin";
                return def;
            }
        }

        public static PluginDef BuildWithName(string name)
        {
            PluginDef def = new PluginDef();
            def.Name = name;
            return def;
        }

        /// <summary>
        /// Returns null for null, empty or whitespace input and for any exception during parsing,
        /// including malformed JSON or a missing iterations array, so callers get either a full
        /// definition or null.
        /// </summary>
        public static PluginDef BuildFromJSON(string json)
        {
            if (String.IsNullOrWhiteSpace(json))
                return null;
            try
            {
                PluginDef def = new PluginDef();
                // iterations is read as plain objects. Each non-null element is turned back into
                // JSON text with ToString and parsed again one level down.
                RawPluginDef raw = JsonConvert.DeserializeObject<RawPluginDef>(json);
                def.Name = raw.name;
                foreach (object obj in raw.iterations)
                {
                    if (obj != null)
                    {
                        // Any exception from the nested parsers lands in the catch below and
                        // discards the whole definition.
                        PluginIteration iteration = PluginIteration.BuildFromJSON(obj.ToString());
                        def.Iterations.Add(iteration);
                    }
                }
                return def;
            }
            catch
            {
                return null;
            }
        }

        public void SetEdited()
        {
            this.m_edited = true;
        }

        public void SetSaved()
        {
            this.m_edited = false;
        }

        /// <summary>
        /// Paths are not written as stored. Only each file name is kept, placed under
        /// name/version/. Example: Name "Foo", Version "1.2", BasePath C:\src\foo.dll and a
        /// dependency at C:\lib\bar.dll serialise to baseFile "Foo/1_2/foo.dll" and path
        /// "Foo/1_2/redist/bar.dll".
        /// </summary>
        public string ToJSON()
        {
            RawPluginDef raw = new RawPluginDef();
            raw.name = this.Name;
            // base path of files - root plugins dir + plugin name
            string pluginBase = this.Name + "/";
            // The arrays are sized from the list counts and filled by the pi and di indexes in
            // list order, so JSON order matches list order.
            PluginIteration.RawPluginIteration[] iterations = new PluginIteration.RawPluginIteration[this.Iterations.Count];
            int pi = 0;
            foreach (PluginIteration iteration in this.Iterations)
            {
                // now add root version path
                string iterBase = pluginBase + iteration.Version.Replace('.', '_') + "/";
                PluginIteration.RawPluginIteration rawIter = new PluginIteration.RawPluginIteration();
                rawIter.version = iteration.Version;
                // Path.GetFileName keeps only the last segment of BasePath. An empty BasePath, as
                // set by PluginIteration.New, yields just the folder prefix.
                rawIter.baseFile = iterBase + System.IO.Path.GetFileName(iteration.BasePath);
                PluginDependency.RawPluginDependency[] deps = new PluginDependency.RawPluginDependency[iteration.Dependencies.Count];
                int di = 0;
                foreach (PluginDependency d in iteration.Dependencies)
                {
                    string depBase = iterBase + "redist/";
                    PluginDependency.RawPluginDependency rawDep = new PluginDependency.RawPluginDependency();
                    rawDep.name = d.Name;
                    rawDep.path = depBase + System.IO.Path.GetFileName(d.Path);
                    deps[di] = rawDep;
                    di++;
                }
                rawIter.dependencies = deps;
                iterations[pi] = rawIter;
                pi++;
            }
            raw.iterations = iterations;
            return JsonConvert.SerializeObject(raw);
        }

        public override string ToString()
        {
            // Example: an edited plugin "Foo" whose greatest version is "2.0" shows as "*Foo
            // (Version 2.0)". With no iterations it shows "Foo (No Versions)".
            return (Edited ? "*" : "") + Name + " (" + getLatestVersion() + ")";
        }

        /// <summary>
        /// Picks the greatest Version by string comparison, not by number, so between "1.2" and
        /// "1.10" the result is "1.2". An iteration with a null Version throws here.
        /// </summary>
        private String getLatestVersion()
        {
            String result = "";
            String latest = "";
            foreach (PluginIteration iteration in this.Iterations)
            {
                if (iteration.Version.CompareTo(latest) > 0)
                {
                    latest = iteration.Version;
                    result = "Version " + latest;
                }
            }
            if (String.IsNullOrWhiteSpace(result))
                result = "No Versions";
            return result;
        }

        /// <summary>
        /// Wire shape of a definition. iterations is typed object[] so each entry can be re-parsed
        /// by PluginIteration.
        /// </summary>
        private class RawPluginDef
        {
            public string name;
            public object[] iterations;
        }
    }

    /// <summary>
    /// One version of a plugin: its version label, the path of its main file and the dependency
    /// files that go with it.
    /// </summary>
    public class PluginIteration
    {
        private string m_version;

        private string m_basePath;

        private List<PluginDependency> m_dependencies = new List<PluginDependency>();

        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public string BasePath
        {
            get { return m_basePath; }
            set { m_basePath = value; }
        }

        public List<PluginDependency> Dependencies
        {
            get { return m_dependencies; }
        }

        public static PluginIteration New
        {
            get
            {
                PluginIteration iter = new PluginIteration();
                iter.Version = "New Version";
                iter.BasePath = "";
                return iter;
            }
        }

        /// <summary>
        /// Has no error handling of its own. Bad JSON or a missing dependencies array throws to the
        /// caller, and PluginDef.BuildFromJSON turns that into a null result.
        /// </summary>
        public static PluginIteration BuildFromJSON(string json)
        {
            PluginIteration iteration = new PluginIteration();
            RawPluginIteration raw = JsonConvert.DeserializeObject<RawPluginIteration>(json);
            iteration.Version = raw.version;
            iteration.BasePath = raw.baseFile;
            // Null dependency entries are skipped. The rest are re-serialised and parsed by
            // PluginDependency.BuildFromJSON.
            foreach (object obj in raw.dependencies)
            {
                if (obj != null)
                {
                    PluginDependency dep = PluginDependency.BuildFromJSON(obj.ToString());
                    iteration.Dependencies.Add(dep);
                }
            }
            return iteration;
        }

        /// <summary>
        /// Public because PluginDef.ToJSON builds these directly. The field names become the JSON
        /// keys version, baseFile and dependencies.
        /// </summary>
        public class RawPluginIteration
        {
            public string version;
            public string baseFile;
            public object[] dependencies;
        }
    }

    /// <summary>
    /// A named file that an iteration needs. ToJSON reduces Path to its file name under the
    /// iteration's redist/ folder.
    /// </summary>
    public class PluginDependency
    {
        private string m_name;

        private string m_path;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Path
        {
            get { return m_path; }
            set { m_path = value; }
        }

        public static PluginDependency New
        {
            get
            {
                PluginDependency dep = new PluginDependency();
                dep.Name = "New dependency";
                dep.Path = "";
                return dep;
            }
        }

        /// <summary>
        /// Maps name and path straight across. A key missing from the JSON leaves its property
        /// null.
        /// </summary>
        public static PluginDependency BuildFromJSON(string json)
        {
            PluginDependency dependency = new PluginDependency();
            RawPluginDependency raw = JsonConvert.DeserializeObject<RawPluginDependency>(json);
            dependency.Name = raw.name;
            dependency.Path = raw.path;
            return dependency;
        }

        public class RawPluginDependency
        {
            public string name;
            public string path;
        }
    }
}
