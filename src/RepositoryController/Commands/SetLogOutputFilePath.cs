using System;
using System.IO;
using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class use to set a specified writer as the log output
    /// </summary>
    internal sealed class SetLogOutputFilePath : ICommand
    {
        TextWriter m_twLogWriter;

        /// <summary>
        /// Constructor for a set log output location command
        /// </summary>
        /// <param name="twLogWriter">writer to switch log output to</param>
        public SetLogOutputFilePath(TextWriter twLogWriter)
        {
            // Null is rejected at construction, so Execute can never redirect the log to nothing.
            if (twLogWriter == null)
            {
                throw new ArgumentNullException("twLogWriter");
            }

            m_twLogWriter = twLogWriter;
        }

        /// <summary>
        /// Method caller to switch the log output to the specified writer
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            // Console output is disabled first, then output is redirected. Both are global Logger
            // settings, not limited to this command.
            Logger.WriteToConsole = false;
            Logger.SetLogOutput(m_twLogWriter);
            return new CommandStatus(eStatus.SUCCESS);
        }
    }
}
