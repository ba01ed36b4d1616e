/*
 * TextWriter that appends written text to a RichTextBox, one character at a time, always on the
 * control's UI thread.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Unity_Common_Lib
{
    public class TextBoxStreamWriter : TextWriter
    {
        private RichTextBox _output = null;

        public TextBoxStreamWriter(RichTextBox output)
        {
            _output = output;
        }

        /// <summary>
        /// Carriage returns are dropped, and output to a disposed box is discarded. From another
        /// thread the call is marshalled with Invoke to Write(string), whose TextWriter base
        /// version feeds each char back here on the UI thread.
        /// </summary>
        public override void Write(char value)
        {
            if (!_output.IsDisposed)
            {
                base.Write(value);
                if (value != '\r')
                {
                    if (_output.InvokeRequired)
                    {
                        _output.Invoke(new AppendTextDelegate(Write), new string[] { value.ToString() });
                    }
                    else
                    {
                        _output.AppendText(value.ToString());
                    }
                }
            }
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        private delegate void AppendTextDelegate(string text);
    }
}
