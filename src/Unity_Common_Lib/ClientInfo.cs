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

        /// <summary>
        /// Expects "mac,name,type,lastSeen"; fewer than four fields throws, the type is matched
        /// ignoring case, and extra fields are ignored.
        /// </summary>
        public ClientInfo(string info)
        {
            string[] split = info.Split(new char[] { ',' });
            string mac = split[0];
            string name = split[1];
            ClientType type = (ClientType)Enum.Parse(typeof(ClientType), split[2], true);
            DateTime ls = DateTime.Parse(split[3]);

            m_mac = mac;
            m_name = name;
            m_type = type;
            m_lastSeen = ls;
        }
    }
}
