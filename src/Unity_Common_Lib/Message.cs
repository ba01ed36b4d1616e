/*
 * Fixed-layout binary message carrying sender, recipient, a response flag, a type name and a raw
 * payload. ToBytes writes a 48-byte header, then the payload and one trailing byte 3. The header
 * holds from and to, each padded with zero bytes to 12 bytes, then a 4-byte big-endian flag, then
 * the type padded to 20 bytes. FromBytes reads the same header back and strips the zero padding.
 * The public constructor truncates from, to and type to their field widths so the header keeps its
 * size, and payloads are attached afterwards with AddBytePayload or AddStringPayload.
 */
using System;
using System.Collections.Generic;

namespace Unity_Common_Lib
{
    public class Message
    {
        //Addresses
        public const byte UNIT_CENTRAL = 0x64;

        public const byte UNIT_SHARP = 0x65;
        public const byte UNIT_GO = 0x66;
        public const byte UNIT_WEB = 0x67;
        public const byte UNIT_IPP = 0x68;

        public const string UNIT_COMMAND = "UNIT_COMMAND";

        public const string UNIT_RESPONSE = "UNIT_RESPONSE";

        //PING Device
        public const string PING = "PING";

        //Device connected
        public const string CONNECT = "CONNECT";

        //Device disconnected
        public const string DISCONNECT = "DISCONNECT";

        //Error
        public const string ERROR = "ERROR";

        //Parsing
        private static int TO_FROM_LENGTH = 12;

        /// <summary>
        /// Field widths shared by the constructor, ToBytes, FromBytes and calculateMessageSize.
        /// Changing one changes the wire format on both ends.
        /// </summary>
        private static int TYPE_LENGTH = 20;

        private string from;
        private string to;
        private bool expectingResponse;
        private string type;
        /// <summary>
        /// Starts empty, so a message without a payload serialises to the header plus the trailer.
        /// </summary>
        private byte[] payload = new byte[0];

        #region Static parsing

        /// <summary>
        /// Used by FromBytes, which fills every field itself.
        /// </summary>
        private Message()
        {
        }

        /// <summary>
        /// Null values become "UNKNOWN" and longer strings are cut, e.g. a 15-character from keeps
        /// its first 12 characters.
        /// </summary>
        public Message(string from, string to, string type, bool expectingResponse)
        {
            if (from == null)
            {
                this.from = "UNKNOWN";
            }
            else
            {
                this.from = (from.Length > TO_FROM_LENGTH) ? from.Substring(0, TO_FROM_LENGTH) : from;
            }
            if (to == null)
            {
                this.to = "UNKNOWN";
            }
            else
            {
                this.to = (to.Length > TO_FROM_LENGTH) ? to.Substring(0, TO_FROM_LENGTH) : to;
            }
            this.expectingResponse = expectingResponse;
            if (type == null)
            {
                this.type = "UNKNOWN";
            }
            else
            {
                this.type = (type.Length > TYPE_LENGTH) ? type.Substring(0, TYPE_LENGTH) : type;
            }
        }

        /// <summary>
        /// Returns null when the buffer is null or shorter than the 48-byte header, because the
        /// reads then throw one of the caught exceptions.
        /// </summary>
        public static Message FromBytes(byte[] buff)
        {
            try
            {
                Message result = new Message();
                int ptr = 0;
                // The zero padding is removed after decoding, so "CENTRAL" followed by five zero
                // bytes reads back as "CENTRAL".
                result.from = System.Text.Encoding.UTF8.GetString(buff, ptr, TO_FROM_LENGTH).Replace("\0", "");
                ptr += TO_FROM_LENGTH;
                result.to = System.Text.Encoding.UTF8.GetString(buff, ptr, TO_FROM_LENGTH).Replace("\0", "");
                ptr += TO_FROM_LENGTH;
                byte[] toConv = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    toConv[i] = buff[ptr + i];
                }

                // The flag is stored big-endian, as bytes 0,0,0,1 for true, so on little-endian
                // machines the bytes are reversed before BitConverter reads them. Any value other
                // than 1 counts as false.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(toConv);
                result.expectingResponse = BitConverter.ToInt32(toConv, 0) == 1;
                ptr += 4;
                result.type = System.Text.Encoding.UTF8.GetString(buff, ptr, TYPE_LENGTH).Replace("\0", "");
                ptr += TYPE_LENGTH;
                // Every byte after the 48-byte header becomes payload, so a 48-byte buffer yields
                // an empty payload.
                result.payload = new byte[buff.Length - ptr];
                for (int i = 0; i < buff.Length - ptr; i++)
                {
                    result.payload[i] = buff[ptr + i];
                }
                return result;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        #endregion Static parsing

        #region Public Methods

        /// <summary>
        /// Each char is cast to one byte, keeping its low 8 bits, so a field's byte length equals
        /// its string length.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> list = new List<byte>();
            int len;

            char[] c = from.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                list.Add((byte)c[i]);
            }
            len = from.Length;
            // Pads with zeros up to the width. The constructor's truncation keeps strings within
            // it, so the field is exactly 12 bytes.
            while (len < TO_FROM_LENGTH)
            {
                list.Add((byte)0);
                len++;
            }

            c = to.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                list.Add((byte)c[i]);
            }
            len = to.Length;
            while (len < TO_FROM_LENGTH)
            {
                list.Add((byte)0);
                len++;
            }

            // Big-endian 32-bit flag matching what FromBytes reads: 0,0,0,1 for true, all zeros
            // for false.
            list.AddRange(new byte[] { 0, 0, 0, (byte)(expectingResponse ? 1 : 0) });

            c = type.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                list.Add((byte)c[i]);
            }
            len = this.type.Length;
            while (len < TYPE_LENGTH)
            {
                list.Add((byte)0);
                len++;
            }

            list.AddRange(payload);

            // Trailer byte, counted as the final +1 in calculateMessageSize.
            list.Add((byte)3);

            return list.ToArray();
        }

        public string From()
        {
            return this.from;
        }

        public string To()
        {
            return this.to;
        }

        public bool IsExpectingResponse()
        {
            return this.expectingResponse;
        }

        public string Type()
        {
            return type;
        }

        public byte[] Payload()
        {
            return this.payload;
        }

        /// <summary>
        /// Decodes as UTF-8. Returns null if decoding throws, as with a null array set through
        /// AddBytePayload.
        /// </summary>
        public string PayloadAsString()
        {
            try
            {
                return System.Text.Encoding.UTF8.GetString(payload);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps the given array reference itself, so later changes to that array show up in the
        /// message.
        /// </summary>
        public void AddBytePayload(byte[] payload)
        {
            this.payload = payload;
        }

        public void AddStringPayload(string payload)
        {
            // Each char becomes exactly one byte, taken from its low 8 bits.
            char[] chs = payload.ToCharArray();
            byte[] conv = new byte[chs.Length];
            for (int i = 0; i < conv.Length; i++)
            {
                conv[i] = (byte)chs[i];
            }
            AddBytePayload(conv);
        }

        public override string ToString()
        {
            return this.From() + " --> " + this.To() + ": " + this.Type() + " (Payload of " + this.Payload().Length + " bytes) - Total size: " + calculateMessageSize() + " bytes";
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Mirrors ToBytes: 12 + 12 + 4 + 20 header bytes, plus the payload, plus the trailer. For
        /// a 10-byte payload that is 59.
        /// </summary>
        private int calculateMessageSize()
        {
            return TO_FROM_LENGTH + TO_FROM_LENGTH + 4 + TYPE_LENGTH + this.payload.Length + 1;
        }

        #endregion Private Methods
    }
}
