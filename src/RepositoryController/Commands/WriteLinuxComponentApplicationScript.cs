/*
 * Linux version of the component application script writer. It supplies a shell header, lines for
 * each component, a filter for Enterprise Linux components, the script and log names, and a
 * closing block for WriteComponentApplicationScript. The generated apply_components.sh runs each
 * accepted component quietly and appends its output to the log path given at construction. It
 * exits with 1 if any component returned 1, 9 or 127, and otherwise with 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;


namespace RepositoryController.Commands
{
    sealed class WriteLinuxComponentApplicationScript : WriteComponentApplicationScript
    {
        private string m_strLogPath;
        
        public WriteLinuxComponentApplicationScript(string strOutputDir, List<IComponent> lstComponents, string strLogPath)
        :  base(strOutputDir, lstComponents) 
        {
            m_strLogPath = strLogPath;
        }

        protected override IStatus WriteApplicationScript(IComponent component, StreamWriter swApplicationScript)
        {
            swApplicationScript.WriteLine("echo Preparing to execute {0}", component.FileName);
            // tee -a appends rather than overwrites, so the output of every component builds up in
            // one log.
            swApplicationScript.WriteLine("echo Executing {0} | tee -a {1}", component.FileName, GetLogFileName());
            swApplicationScript.WriteLine("./{0} -q | tee -a {1}", component.FileName, GetLogFileName());
            // PIPESTATUS[0] holds the exit code of the component itself, not of tee, which ends
            // the pipeline.
            swApplicationScript.WriteLine("DUP_STATUS=${PIPESTATUS[0]}");
            // Codes 1, 9 and 127 count as failure, and 127 is the shell's code for a command it
            // cannot find. RETURN_STATUS is only ever set to 1, so a single failure makes the
            // whole script fail.
            swApplicationScript.WriteLine("if [ ${DUP_STATUS} -eq 1 ]; ");
            swApplicationScript.WriteLine("then");
            swApplicationScript.WriteLine("RETURN_STATUS=1");
            swApplicationScript.WriteLine("fi");
            swApplicationScript.WriteLine("if [ ${DUP_STATUS} -eq 9 ]; ");
            swApplicationScript.WriteLine("then");
            swApplicationScript.WriteLine("RETURN_STATUS=1");
            swApplicationScript.WriteLine("fi");
            swApplicationScript.WriteLine("if [ ${DUP_STATUS} -eq 127 ]; ");
            swApplicationScript.WriteLine("then");
            swApplicationScript.WriteLine("RETURN_STATUS=1");
            swApplicationScript.WriteLine("fi");

            IStatus status = new CommandStatus(eStatus.Success);

            return status;
        }

        protected override bool ComponentShouldBeProcessed(IComponent component)
        {
            bool bShouldBeProcessed = false;
            // Reads the FileTypeCode column of the component's row. The cast throws for any
            // IComponent not derived from Component.
            string strFileTypeCode = (((Component)component).GetDataRow())["FileTypeCode"].ToString();
            if (strFileTypeCode.Equals(PDKComponents.EnterpriseLinux))
            {
                bShouldBeProcessed = true;
            }
            return bShouldBeProcessed;
        }

        protected override string GetScriptFileName()
        {
            return "apply_components.sh";
        }

        protected override string GetLogFileName()
        {
            return m_strLogPath;
        }

        protected override void ScriptGenerationTearDown(ref StreamWriter scriptWriter)
        {
            scriptWriter.WriteLine("echo Please see log, located at {0} for details of the script execution", GetLogFileName());
            scriptWriter.WriteLine("echo script exited with status $RETURN_STATUS");
            scriptWriter.WriteLine("exit $RETURN_STATUS");
        }

        protected override void ScriptGenerationSetup(ref StreamWriter swWriter)
        {
            // Forces Unix line endings whatever the platform's default NewLine is, so the shell
            // reads the script correctly.
            swWriter.NewLine = "\n";
            swWriter.WriteLine("#!/bin/sh");
            // Starts at 0, so the script exits successfully unless a component step sets it to 1.
            swWriter.WriteLine("RETURN_STATUS=0");
        }
    }
}
