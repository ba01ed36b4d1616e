/*
 * A small plugin on BasicPlugin: initialise titles and shows its own form and logs, execute logs
 * on each run, and dispose hides the form before the base class does the rest. Commands arrive
 * split on spaces, and the text after the first word is parsed as ClientInfo for "client" or sent
 * through a Message round trip for "ping".
 */
using System;
using System.Windows.Forms;
using Unity_Common_Lib;

namespace SamplePlugin
{
    /// <summary>
    /// An example plugin: shows a small form, and answers the commands "client" and "ping".
    /// </summary>
    public class Sample : BasicPlugin
    {
        #region Private Fields

        private Form m_form = new Form();

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// True puts this plugin among those the manager asks about each command; a plugin
        /// returning false is never asked.
        /// </summary>
        protected override bool interestedInCommands
        {
            get { return true; }
        }

        public override string name
        {
            get { return "Sample"; }
        }

        public override string version
        {
            get { return "1.0"; }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void initialise()
        {
            m_form.Text = "Sample plug-in";
            RegisterGUI(m_form);
            Log("Sample plug-in ready", LOG_TYPE.INFO);
        }

        #endregion Protected Methods

        #region Public Methods

        public override void execute()
        {
            Log("Sample plug-in ran", LOG_TYPE.SUCCESS);
        }

        public override void dispose(IPluginManager manager)
        {
            DeRegisterGUI(m_form);
            base.dispose(manager);
        }

        /// <summary>
        /// "client mac,name,type,lastSeen" describes the client; "ping to" builds a PING message
        /// and reads it back; any other command answers "".
        /// </summary>
        public override string executeCommand(string[] commandString)
        {
            // Rejoins the words after the first, so "client m,n,sharp,x y" gives rest "m,n,sharp,x
            // y" again; for a lone word the count is 0 and rest is empty.
            string rest = String.Join(" ", commandString, 1, commandString.Length - 1);
            if (commandString[0] == "client")
            {
                try
                {
                    ClientInfo info = new ClientInfo(rest);
                    return "Client " + info.Name + " (" + info.Type + ", " + info.Mac + ") last seen " + info.LastSeen;
                }
                catch (Exception e)
                {
                    // Text with too few fields throws in ClientInfo, with IndexOutOfRangeException
                    // for three fields, and the error becomes the answer instead of reaching the
                    // manager.
                    return "bad client info: " + e.Message;
                }
            }
            if (commandString[0] == "ping")
            {
                // The text after "ping" becomes the recipient, and true marks the message as
                // expecting a response, which the line below reads back after the byte round trip.
                Unity_Common_Lib.Message message = new Unity_Common_Lib.Message("SAMPLE", rest, Unity_Common_Lib.Message.PING, true);
                return message + " - expects response after ToBytes/FromBytes: " + Unity_Common_Lib.Message.FromBytes(message.ToBytes()).IsExpectingResponse();
            }
            return "";
        }

        #endregion Public Methods
    }
}
