/*
 * Parses one comma-separated client record of the form mac,name,type,lastSeen into read-only
 * fields.
 */
using System;

namespace Unity_Common_Lib
{
    public class ClientInfo
    {
        private string m_mac;

        public string Mac
        {
            get { return m_mac; }
        }

        private string m_name;

        public string Name
        {
            get { return m_name; }
        }

        private ClientType m_type;

        public ClientType Type
        {
            get { return m_type; }
        }

        private DateTime m_lastSeen;

        public DateTime LastSeen
        {
            get { return m_lastSeen; }
        }

        public ClientInfo(string info)
        {
            // Fewer than four fields throws IndexOutOfRangeException, and a comma inside a field
            // shifts the later ones. The type is matched to ClientType names ignoring case, and an
            // unknown name throws.
            string[] split = info.Split(new char[] { ',' });
            m_mac = split[0];
            m_name = split[1];
            m_type = (ClientType)Enum.Parse(typeof(ClientType), split[2], true);
            m_lastSeen = DateTime.Parse(split[3]);
        }
    }
}
