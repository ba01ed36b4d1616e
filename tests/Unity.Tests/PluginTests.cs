/*
 * Drives PluginManager against real plugin classes: the test assembly is copied into a temp
 * folder, so the manager finds and creates the four plugin types below by reflection, and the
 * tests then check loading, logging, enabling, command routing, disposal and form showing. The
 * same file checks that PluginDef rewrites plugin paths when written to JSON and read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Unity.Plugins;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// Answers every command with its name and the command's parts.
    /// </summary>
    public class EchoPlugin : BasicPlugin
    {
        protected override bool interestedInCommands
        {
            get { return true; }
        }

        public override string name
        {
            get { return "Echo"; }
        }

        public override string version
        {
            get { return "1.0"; }
        }

        protected override void initialise()
        {
            Log(name + " ready", LOG_TYPE.INFO);
        }

        public override void execute()
        {
        }

        public override string executeCommand(string[] commandString)
        {
            // For "say hi" the manager passes ["say","hi"] and this returns "Echo:say|hi";
            // subclasses change only the name, so the prefix follows it.
            return name + ":" + String.Join("|", commandString);
        }
    }

    /// <summary>
    /// Inherits EchoPlugin's interest and answer, so two plugins answer one command.
    /// </summary>
    public class SecondEchoPlugin : EchoPlugin
    {
        public override string name
        {
            get { return "Echo2"; }
        }
    }

    /// <summary>
    /// Not interested in commands, so it must never be asked.
    /// </summary>
    public class QuietPlugin : EchoPlugin
    {
        protected override bool interestedInCommands
        {
            get { return false; }
        }

        public override string name
        {
            get { return "Quiet"; }
        }
    }

    /// <summary>
    /// Interested in commands but keeps BasicPlugin's executeCommand.
    /// </summary>
    public class LazyPlugin : BasicPlugin
    {
        protected override bool interestedInCommands
        {
            get { return true; }
        }

        public override string name
        {
            get { return "Lazy"; }
        }

        public override string version
        {
            get { return "1.0"; }
        }

        protected override void initialise()
        {
        }

        public override void execute()
        {
        }
    }

    public class PluginTests
    {
        /// <summary>
        /// A manager for a folder holding a copy of this test assembly and its plugins.
        /// </summary>
        private static PluginManager LoadTestPlugins()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Unity.Tests.Plugins");
            Directory.CreateDirectory(folder);
            // Overwrites any copy left by an earlier run; the manager then creates every exported,
            // non-abstract IPlugin class of the copy, which are the four plugins above.
            File.Copy(typeof(EchoPlugin).Assembly.Location, Path.Combine(folder, "TestPlugins.dll"), true);
            return new PluginManager(folder);
        }

        private static string[] Answers(PluginManager manager, string command)
        {
            // Sorted ordinally because answer order follows load order; '2' sorts before ':', so
            // "Echo2:..." comes first.
            return manager.executeCommand(command).Split('\n').OrderBy(answer => answer, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void PluginDefRewritesPathsAndReadsThemBack()
        {
            PluginDef def = PluginDef.BuildWithName("Foo");
            PluginIteration iteration = PluginIteration.New;
            iteration.Version = "1.2";
            iteration.BasePath = @"C:\x\a.dll";
            PluginDependency dependency = PluginDependency.New;
            dependency.Name = "Dep";
            dependency.Path = @"C:\x\dep.dll";
            iteration.Dependencies.Add(dependency);
            def.Iterations.Add(iteration);

            PluginDef back = PluginDef.BuildFromJSON(def.ToJSON());
            Assert.Equal("Foo", back.Name);
            Assert.Equal("1.2", back.Iterations[0].Version);
            // The path is rewritten as name, then version with dots turned to underscores, then
            // file name: "C:\x\a.dll" in version "1.2" of "Foo" becomes "Foo/1_2/a.dll", and
            // dependencies go one level deeper, under redist.
            Assert.Equal("Foo/1_2/a.dll", back.Iterations[0].BasePath);
            Assert.Equal("Dep", back.Iterations[0].Dependencies[0].Name);
            Assert.Equal("Foo/1_2/redist/dep.dll", back.Iterations[0].Dependencies[0].Path);

            Assert.Null(PluginDef.BuildFromJSON(" "));
            // Blank text and an object with a name but no iterations both give null rather than a
            // definition.
            Assert.Null(PluginDef.BuildFromJSON("{\"name\":\"Foo\"}"));

            def.SetEdited();
            // The edited mark adds a leading star; with no iterations the text reads "No
            // Versions".
            Assert.Equal("*Foo (Version 1.2)", def.ToString());
            Assert.Equal("Bar (No Versions)", PluginDef.BuildWithName("Bar").ToString());
        }

        [Fact]
        public void ManagerLoadsAndInitialisesPluginsOfItsFolder()
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // Console is swapped only around construction, since plugins log from init while the
            // constructor runs.
            Console.SetOut(log);
            PluginManager manager = LoadTestPlugins();
            Console.SetOut(console);

            Assert.Equal(new[] { "Echo", "Echo2", "Lazy", "Quiet" }, manager.GetLoadedPlugins().Select(plugin => plugin.name).OrderBy(name => name));
            Assert.Equal("Echo2", manager.GetPluginByName("Echo2").name);
            Assert.Null(manager.GetPluginByName("Missing"));
            // Echo's own initialise line shows init ran and that its log reaches the manager's Log
            // with the INFO tag.
            Assert.Contains("[INFO] Echo ready", log.ToString());
            Assert.Contains("[INFO] Loaded plugin Echo version 1.0", log.ToString());
            // A folder that does not exist gives an empty manager instead of an exception.
            Assert.Empty(new PluginManager(Path.Combine(Path.GetTempPath(), "Unity.Tests.NoFolder")).GetLoadedPlugins());
        }

        [Fact]
        public void CommandReachesEnabledInterestedPluginsUntilDisposed()
        {
            PluginManager manager = LoadTestPlugins();
            manager.EnableAllPlugins();
            // Lazy is switched off first because its inherited executeCommand throws and would
            // abort the whole command.
            manager.DisablePlugin(manager.GetPluginByName("Lazy"));
            // Quiet is enabled too but not interested in commands, so only the two echo plugins
            // answer.
            Assert.Equal(new[] { "Echo2:say|hi", "Echo:say|hi" }, Answers(manager, "say hi"));

            // Disposing Echo stops it answering, so only Echo2 is left.
            manager.GetPluginByName("Echo").dispose(manager);
            Assert.Equal(new[] { "Echo2:say|hi" }, Answers(manager, "say hi"));

            manager.DisableAllPlugins();
            // With no answers the joined result is the empty string, not null.
            Assert.Equal("", manager.executeCommand("say hi"));

            manager.EnablePlugin(manager.GetPluginByName("Lazy"));
            // The exception from the lone enabled Lazy plugin is not caught by the manager and
            // reaches the caller.
            Exception thrown = Assert.Throws<Exception>(() => manager.executeCommand("say hi"));
            Assert.Equal("Please override executeCommand if you are interested in commands", thrown.Message);
        }

        [Fact]
        public void RegisterGUIShowsTheForm()
        {
            PluginManager manager = LoadTestPlugins();
            using (Form form = new Form())
            {
                manager.RegisterGUI(manager.GetPluginByName("Echo"), form);
                Assert.True(form.Visible);
                manager.DeRegisterGUI(manager.GetPluginByName("Echo"), form);
                Assert.False(form.Visible);
            }
        }
    }
}
