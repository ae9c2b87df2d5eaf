using System.Collections.Generic;

namespace DownloadManager
{
    /// <summary>
    /// The protocols that downloads may use and how often a failed transfer is tried again.
    /// </summary>
    public class ProtocolPolicy
    {
        private List<Protocol> m_lstProtocols = new List<Protocol>();

        /// <summary>
        /// A policy of every protocol.
        /// </summary>
        public ProtocolPolicy()
        {
            m_lstProtocols.AddRange(new Protocol[] { Protocol.HTTP, Protocol.FTP, Protocol.FILE });
            RetryCount = Defaults.DEFAULT_RETRY_COUNT;
        }

        /// <summary>
        /// A policy of one protocol.
        /// </summary>
        public ProtocolPolicy(Protocol protocol, int iRetryCount)
        {
            m_lstProtocols.Add(protocol);
            RetryCount = iRetryCount;
        }

        public int RetryCount { get; private set; }

        public void AddProtocol(Protocol protocol)
        {
            if (!m_lstProtocols.Contains(protocol))
            {
                m_lstProtocols.Add(protocol);
            }
        }

        public bool Allows(Protocol protocol)
        {
            return m_lstProtocols.Contains(protocol);
        }
    }
}
