using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Unity_Common_Lib;

namespace Unity.Plugins
{
    /// <summary>
    /// Loads the plugins of one folder, initialises them and hands them the commands of the main
    /// window.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        #region Private Fields

        private List<IPlugin> m_loadedPlugins = new List<IPlugin>();

        private List<IPlugin> m_commandPlugins = new List<IPlugin>();

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Creates and initialises every public, non-abstract IPlugin class of each *.dll directly
        /// in the folder; a folder that does not exist holds none.
        /// </summary>
        public PluginManager(string pluginFolder)
        {
            if (!Directory.Exists(pluginFolder))
                return;
            foreach (string file in Directory.GetFiles(pluginFolder, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                {
                    if (!type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
                    {
                        IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                        m_loadedPlugins.Add(plugin);
                        plugin.init(this, Log);
                        Log("Loaded plugin " + plugin.name + " version " + plugin.version, LOG_TYPE.INFO);
                    }
                }
            }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Writes one line to Console, which the main window shows as its log.
        /// </summary>
        public void Log(string message, LOG_TYPE type)
        {
            Console.WriteLine("[" + type + "] " + message);
        }

        public void RunEnabledPlugins()
        {
            foreach (IPlugin plugin in m_loadedPlugins)
            {
                if (plugin.enabled)
                    plugin.execute();
            }
        }

        public void EnableAllPlugins()
        {
            foreach (IPlugin plugin in m_loadedPlugins)
                EnablePlugin(plugin);
        }

        public void EnablePlugin(IPlugin plugin)
        {
            plugin.enabled = true;
        }

        public void DisableAllPlugins()
        {
            foreach (IPlugin plugin in m_loadedPlugins)
                DisablePlugin(plugin);
        }

        public void DisablePlugin(IPlugin plugin)
        {
            plugin.enabled = false;
        }

        public IPlugin GetPluginByName(string name)
        {
            return m_loadedPlugins.Find(plugin => plugin.name == name);
        }

        public List<IPlugin> GetLoadedPlugins()
        {
            return m_loadedPlugins;
        }

        /// <summary>
        /// Splits the command on spaces and joins the non-empty answers of the enabled command
        /// plugins with newlines.
        /// </summary>
        public string executeCommand(string commandString)
        {
            string[] parts = commandString.Split(' ');
            List<string> answers = new List<string>();
            foreach (IPlugin plugin in m_commandPlugins)
            {
                if (plugin.enabled)
                {
                    string answer = plugin.executeCommand(parts);
                    if (!String.IsNullOrEmpty(answer))
                        answers.Add(answer);
                }
            }
            return String.Join("\n", answers);
        }

        public void RegisterCommandInterest(IPlugin plugin)
        {
            m_commandPlugins.Add(plugin);
        }

        public void DeRegisterCommandInterest(IPlugin plugin)
        {
            m_commandPlugins.Remove(plugin);
        }

        public void RegisterGUI(IPlugin plugin, Form form)
        {
            form.Show();
        }

        public void DeRegisterGUI(IPlugin plugin, Form form)
        {
            form.Hide();
        }

        #endregion Public Methods
    }
}
