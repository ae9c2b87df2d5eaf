/*
 * Carries a command's result status and message; both stay changeable through SetStatus and
 * SetMessage after construction.
 */
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class CommandStatus : IStatus
    {
        eStatus m_Status;
        string m_strMessage;

        public CommandStatus(eStatus status)
        {
            SetStatus(status);
            // The message starts as an empty string rather than null when none is given.
            SetMessage("");
        }

        public CommandStatus(eStatus status, string strMessage)
        {
            SetStatus(status);
            SetMessage(strMessage);
        }
        #region IStatus Members
        public eStatus Status
        {
            get { return m_Status; }
        }

        public string Message
        {
            get { return m_strMessage; }
        }

        public void SetStatus(eStatus status)
        {
            m_Status = status;
        }

        public void SetMessage(string strMessage)
        {
            m_strMessage = strMessage;
        }
        #endregion
    }
}
