using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Utilities;
using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities.PDK;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to write a windows application script
    /// </summary>
    internal sealed class WriteWindowsComponentApplicationScript : WriteComponentApplicationScript
    {
        /// <summary>
        /// Constructor for an windows application script command
        /// </summary>
        /// <param name="strOutputDir">path to write script to</param>
        /// <param name="lstComponents">list of comoponens to add to script</param>
        public WriteWindowsComponentApplicationScript(String strOutputDir, List<Interfaces.Applications.Objects.IComponent> lstComponents)
            : base(strOutputDir, lstComponents)
        {
        }

        /// <summary>
        /// Method caller to write the script command for an application
        /// </summary>
        /// <param name="component">component to write commands for</param>
        /// <param name="swApplicationScript">script writer to write commands to</param>
        /// <returns>status of command</returns>
        protected override IStatus WriteApplicationScript(Interfaces.Applications.Objects.IComponent component, StreamWriter swApplicationScript)
        {
            // A direct cast, so a component that is not a Component throws here. FileTypeCode is
            // read from the component's data row.
            string strComponentType = ((Component)component).GetDataRow()["FileTypeCode"].ToString();

            // windows files are wrapped silent switches
            if (strComponentType.Equals(PDKComponents.EnterpriseWindows))
            {   
                swApplicationScript.WriteLine("echo Preparing to execute {0}", component.FileName);
                swApplicationScript.WriteLine(@"echo Executing {0} >> {1}", component.FileName, GetLogFileName());
                // The log name is relative and resolves against the script's folder because setup
                // runs pushd to that folder.
                swApplicationScript.WriteLine(@"{0} /s /l={1}", component.FileName, GetLogFileName());
                // The exit code is saved immediately so that later commands cannot change it
                // before it is checked.
                swApplicationScript.WriteLine("SET PREVERRORLEVEL=%ERRORLEVEL%");	
                // Only an exit code of exactly 1 marks the script as failed. Any other non-zero
                // code leaves RETCODE at 0.
                swApplicationScript.WriteLine("if %PREVERRORLEVEL%==1 SET RETCODE=1");	
                swApplicationScript.WriteLine(@"echo {0} exited with status %PREVERRORLEVEL% >> {1}", component.FileName, GetLogFileName());
            }

            // Always reports success; a component of another type writes nothing.
            IStatus cmdStatus = new CommandStatus(eStatus.SUCCESS);
            return cmdStatus;
        }

        /// <summary>
        /// Method caller to to identify whether a given componens should be added to the windows batch file
        /// </summary>
        /// <param name="component">component to query</param>
        /// <returns>true if componens is a windows file wrapper</returns>
        protected override bool ComponentShouldBeProcessed(Interfaces.Applications.Objects.IComponent component)
        {
            bool bShouldBeProcessed = false;
            
            string strComponentType = ((Component)component).GetDataRow()["FileTypeCode"].ToString();

            // This is the same type test used in WriteApplicationScript, so every component
            // accepted here produces script lines.
            if (strComponentType.Equals(PDKComponents.EnterpriseWindows))
            {
                bShouldBeProcessed = true;
            }

            return bShouldBeProcessed;
        }

        /// <summary>
        /// Method caller to write batch file closing commands
        /// </summary>
        /// <param name="scriptWriter">StreamWriter to write script to</param>
        protected override void ScriptGenerationTearDown(ref StreamWriter scriptWriter)
        {
            // popd restores the directory pushed in setup. %~dp0 is the script's own folder, where
            // the log is written.
            scriptWriter.WriteLine("popd");
            scriptWriter.WriteLine("echo Please see log, located at \"%~dp0\"\\{0} for details of the script execution", this.GetLogFileName());
            scriptWriter.WriteLine("echo script exited with status %RETCODE%");
            // EXIT /B returns RETCODE as the exit code without closing the calling command shell.
            scriptWriter.WriteLine("EXIT /B %RETCODE%");
        }

        /// <summary>
        /// Method caller to get the windows file name for application scripts
        /// </summary>
        /// <returns>windows file name</returns>
        protected override string GetScriptFileName()
        {
            return "apply_components.bat";
        }

        /// <summary>
        /// Method caller to get the log file name for windows scripts 
        /// </summary>
        /// <returns>log name</returns>
        protected override string GetLogFileName()
        {
            return "apply_components.log";
        }

        /// <summary>
        /// Method caller to write windows bat file starting commands
        /// </summary>
        /// <param name="swWriter">StreamWriter to write scrip to</param>
        protected override void ScriptGenerationSetup(ref StreamWriter swWriter)
        {
            // cls and pushd run before @echo off, so they are echoed. pushd %~dp0 makes relative
            // file names resolve against the script's folder, and RETCODE starts at 0.
            swWriter.WriteLine("cls");
            swWriter.WriteLine("pushd %~dp0");
            swWriter.WriteLine("@echo off");
            swWriter.WriteLine("SET RETCODE=0");
        }
    }
}
