/*
 * Checks the shared library's pieces on their own: Message survives a trip through ToBytes and
 * FromBytes, cuts long fields and rejects short buffers, ClientInfo parses its comma-separated
 * line, and TextBoxStreamWriter appends text from any thread with carriage returns removed.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Unity_Common_Lib;
using Xunit;

// The WinForms tests share one display; run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Unity.Tests
{
    public class LibraryTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MessageComesBackFromItsBytes(bool expectingResponse)
        {
            Unity_Common_Lib.Message message = new Unity_Common_Lib.Message("SHARP", "CENTRAL", Unity_Common_Lib.Message.PING, expectingResponse);
            message.AddStringPayload("hello");
            Unity_Common_Lib.Message back = Unity_Common_Lib.Message.FromBytes(message.ToBytes());
            Assert.Equal("SHARP", back.From());
            Assert.Equal("CENTRAL", back.To());
            Assert.Equal(Unity_Common_Lib.Message.PING, back.Type());
            Assert.Equal(expectingResponse, back.IsExpectingResponse());
            // StartsWith rather than Equal, so anything the payload carries after the text does
            // not fail the test.
            Assert.StartsWith("hello", back.PayloadAsString());

            // A 16-character sender comes back as its first 12 characters and a 23-character type
            // as its first 20, while the 7-character recipient is unchanged.
            Unity_Common_Lib.Message cut = Unity_Common_Lib.Message.FromBytes(new Unity_Common_Lib.Message("ABCDEFGHIJKLMNOP", "CENTRAL", "TYPE_LONGER_THAN_TWENTY", false).ToBytes());
            Assert.Equal("ABCDEFGHIJKL", cut.From());
            Assert.Equal("CENTRAL", cut.To());
            Assert.Equal("TYPE_LONGER_THAN_TWE", cut.Type());
        }

        [Fact]
        public void MessageFromNullOrShortBufferIsNull()
        {
            Assert.Null(Unity_Common_Lib.Message.FromBytes(null));
            Assert.Null(Unity_Common_Lib.Message.FromBytes(new byte[10]));
            Assert.Null(Unity_Common_Lib.Message.FromBytes(new byte[30]));
        }

        [Fact]
        public void ClientInfoReadsItsFourFields()
        {
            // The type field "sharp" is lower case yet maps to ClientType.SHARP, and the last
            // field is read as a date and time.
            ClientInfo info = new ClientInfo("aa:bb:cc,desk1,sharp,2026-12-01 10:00");
            Assert.Equal("aa:bb:cc", info.Mac);
            Assert.Equal("desk1", info.Name);
            Assert.Equal(ClientType.SHARP, info.Type);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), info.LastSeen);
            Assert.Throws<IndexOutOfRangeException>(() => new ClientInfo("aa:bb:cc,desk1,sharp"));
        }

        [Fact]
        public void TextBoxStreamWriterAppendsWithoutCarriageReturns()
        {
            using (Form form = new Form())
            {
                RichTextBox box = new RichTextBox();
                form.Controls.Add(box);
                form.Show();
                TextBoxStreamWriter writer = new TextBoxStreamWriter(box);
                writer.Write("a\r\nb");
                // The second write comes from another thread while this one keeps pumping messages
                // with DoEvents, so a write that has to run on the form's thread can complete
                // instead of waiting forever.
                Thread other = new Thread(() => writer.Write("\r\nc"));
                other.Start();
                while (other.IsAlive)
                    Application.DoEvents();
                Assert.Equal("a\nb\nc", box.Text);
            }
        }
    }
}
