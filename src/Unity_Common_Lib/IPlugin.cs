/*
 * Declares the types shared between a plugin host and its plugins. These are the client kinds, the
 * log levels with a matching log callback, the IPlugin lifecycle (init, execute, executeCommand,
 * dispose) and the IPluginManager operations a plugin can call back into, such as command and GUI
 * registration.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Unity_Common_Lib
{
    /// <summary>
    /// ClientInfo parses client types by these member names, ignoring case.
    /// </summary>
    public enum ClientType
    {
        UNKNOWN,
        SHARP,
        CENTRAL,
        WEB,
        GO,
        IPP,
        WS
    }

    public delegate void LogDelegate(string message, LOG_TYPE type);

    public enum LOG_TYPE { INFO, WARNING, OUTBOUND, ERROR, SUCCESS, INBOUND }

    public interface IPlugin
    {
        string name { get; }

        bool enabled { get; set; }

        string version { get; }

        void init(IPluginManager manager, LogDelegate logMethod);

        void dispose(IPluginManager manager);

        void execute();

        string executeCommand(string[] commandString);
    }

    public interface IPluginManager
    {
        void RunEnabledPlugins();

        void EnableAllPlugins();

        void EnablePlugin(IPlugin plugin);

        void DisableAllPlugins();

        void DisablePlugin(IPlugin plugin);

        IPlugin GetPluginByName(string name);

        List<IPlugin> GetLoadedPlugins();

        /// <summary>
        /// Takes a single command string, while plugins are handed a string array.
        /// </summary>
        string executeCommand(string commandString);

        void RegisterCommandInterest(IPlugin plugin);

        void DeRegisterCommandInterest(IPlugin plugin);

        void RegisterGUI(IPlugin plugin, Form form);

        void DeRegisterGUI(IPlugin plugin, Form form);
    }
}
