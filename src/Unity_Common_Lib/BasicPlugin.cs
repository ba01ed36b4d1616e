/*
 * Base class that plugins derive from to get the IPlugin lifecycle. init wires up the manager and
 * the logger and then calls the subclass's initialise, and dispose undoes the command
 * registration. Subclasses state through interestedInCommands whether the manager should route
 * commands to them, and in that case they must override executeCommand.
 */
using System;
using System.Windows.Forms;

namespace Unity_Common_Lib
{
    public abstract class BasicPlugin : IPlugin
    {
        #region Private Fields

        private bool m_enabled = false;

        private IPluginManager manager;

        #endregion Private Fields

        #region Public Properties

        protected abstract bool interestedInCommands { get; }

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public abstract string name { get; }

        public abstract string version { get; }

        #endregion Public Properties

        #region Protected Methods

        protected abstract void initialise();

        /// <summary>
        /// Silently drops the message if init has not yet supplied a logger.
        /// </summary>
        protected void Log(string message, LOG_TYPE type)
        {
            if (log != null)
            {
                log(message, type);
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public abstract void execute();

        #endregion Public Methods

        #region Private Fields

        private LogDelegate log = null;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// The logger is stored before initialise runs, so subclass setup code can already call Log
        /// and RegisterGUI.
        /// </summary>
        public void init(IPluginManager manager, LogDelegate logMethod)
        {
            this.manager = manager;
            if (interestedInCommands)
                manager.RegisterCommandInterest(this);
            this.log = logMethod;
            initialise();
        }

        /// <summary>
        /// Deregisters with the manager passed in here, not the one kept from init.
        /// </summary>
        public virtual void dispose(IPluginManager manager)
        {
            if (interestedInCommands)
                manager.DeRegisterCommandInterest(this);
        }

        public virtual string executeCommand(string[] commandString)
        {
            // When the plugin is interested, reaching this base version means no override exists,
            // so it throws. Plugins that are not interested just answer with an empty string.
            if (interestedInCommands)
                throw new Exception("Please override executeCommand if you are interested in commands");
            else
                return "";
        }

        /// <summary>
        /// Uses the manager stored by init, so calling it before init throws a
        /// NullReferenceException.
        /// </summary>
        protected void RegisterGUI(Form form)
        {
            manager.RegisterGUI(this, form);
        }

        protected void DeRegisterGUI(Form form)
        {
            manager.DeRegisterGUI(this, form);
        }

        #endregion Public Methods
    }
}
