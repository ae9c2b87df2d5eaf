/*
 * Runs one command and turns a null command or a thrown exception into an Error status instead of
 * letting the exception escape. A thrown exception's message is used when no error message is
 * given.
 */
using System;

using Interfaces.Applications.Objects;
using Interfaces.Applications;
using Utilities;

using RepositoryController.Objects;

namespace RepositoryController
{
    static class CommandUtilities
    {

        public static IStatus RunCommand(ICommand icomCommand, string strNullCommandMessage = "Command is unavailable", string strExecutionErrorMessage = "")
        {
            // Starts as the null-command error so that, when icomCommand is null, the try block
            // leaves it unchanged and it is returned.
            IStatus status = new CommandStatus(eStatus.Error, strNullCommandMessage);
            try
            {
                if (icomCommand != null)
                {
                    status = icomCommand.Execute();
                }
            }
            catch (Exception e)
            {
                if (String.IsNullOrEmpty(strExecutionErrorMessage))
                {
                    strExecutionErrorMessage = e.Message;
                }

                status = new CommandStatus(eStatus.Error, strExecutionErrorMessage);
            }

            return status;
        }

    }
}
