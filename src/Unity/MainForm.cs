/*
 * The main window routes all Console output into a read-only log and passes each line typed into
 * the command box to the plugin manager, printing the echoed line and the joined answers to that
 * same log. The manager is built in OnLoad, after Console is redirected, so plugin load and init
 * messages land in the log; it stays null until then, and every plugin it loaded is disposed when
 * the window closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Unity.Plugins;
using Unity_Common_Lib;

namespace Unity
{
    /// <summary>
    /// The main window: the program's Console output as its log, and a command line below it.
    /// </summary>
    public class MainForm : Form
    {
        #region Private Fields

        private RichTextBox m_log = new RichTextBox();

        private TextBox m_command = new TextBox();

        private PluginManager m_manager;

        #endregion Private Fields

        #region Public Constructors

        public MainForm()
        {
            Text = "Unity";
            Width = 800;
            Height = 500;
            m_log.ReadOnly = true;
            m_log.Dock = DockStyle.Fill;
            m_command.Dock = DockStyle.Bottom;
            m_command.KeyDown += command_KeyDown;
            Controls.Add(m_log);
            Controls.Add(m_command);
            Console.SetOut(new TextBoxStreamWriter(m_log));
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Loads the plugins of the Plugins folder beside Unity.exe, enables and runs them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_manager = new PluginManager(Path.Combine(Application.StartupPath, "Plugins"));
            m_manager.EnableAllPlugins();
            m_manager.RunEnabledPlugins();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (IPlugin plugin in m_manager.GetLoadedPlugins())
                plugin.dispose(m_manager);
            base.OnFormClosed(e);
        }

        #endregion Protected Methods

        #region Private Methods

        private void command_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Stops the Enter key here, so it goes no further than this handler.
                e.SuppressKeyPress = true;
                Console.WriteLine("> " + m_command.Text);
                // The manager splits on single spaces, so two spaces in a row hand every plugin an
                // empty word.
                Console.WriteLine(m_manager.executeCommand(m_command.Text));
                m_command.Clear();
            }
        }

        #endregion Private Methods
    }
}
