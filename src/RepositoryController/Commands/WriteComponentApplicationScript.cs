using System;
using System.Collections.Generic;
using System.IO;
using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// abstract command class to write an application script for linux / windows installations
    /// </summary>
    internal abstract class WriteComponentApplicationScript : ICommand
    {
        /// <summary>
        /// Accessor for script path
        /// </summary>
        protected string ScriptPath { get; private set; }

        /// <summary>
        /// Accessor for components to write for script path
        /// </summary>
        protected List<Interfaces.Applications.Objects.IComponent> Components { get; private set; }

        /// <summary>
        /// Constructor for a write application script command class
        /// </summary>
        /// <param name="strOutputDir">directory to write script to</param>
        /// <param name="lstComponents">list of componenets to write for</param>
        public WriteComponentApplicationScript(String strOutputDir, List<Interfaces.Applications.Objects.IComponent> lstComponents)
        {
            Components = lstComponents;
            // FileInfo only resolves a full path, so the directory does not need to exist at
            // construction.
            FileInfo outputDirFileInfo = new FileInfo(strOutputDir);
            // This abstract call runs from the base constructor, before the derived constructor
            // body runs. Overrides must not depend on derived fields.
            string strScriptFileName = GetScriptFileName();
            ScriptPath = outputDirFileInfo.FullName + Path.DirectorySeparatorChar + strScriptFileName;
        }

        /// <summary>
        /// Method caller to write a script to run component applications
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            IStatus status = new CommandStatus(eStatus.SUCCESS);
            List<Interfaces.Applications.Objects.IComponent> lstComponentsToProcess = null;

            // Only components that the derived class accepts are written. If there are none, no
            // script file is created and success is returned.
            lstComponentsToProcess = GetComponentsToProcess(Components);
            if (lstComponentsToProcess.Count > 0)
            {
                // Creates or overwrites the script file; the output folder must already exist.
                StreamWriter scriptWriter = new StreamWriter(ScriptPath);
                try
                {
                    // The order is fixed: setup lines, then the banner, then one block per
                    // component, then teardown.
                    ScriptGenerationSetup(ref scriptWriter);
                    scriptWriter.WriteLine(BaseScriptText());

                    foreach (Interfaces.Applications.Objects.IComponent component in lstComponentsToProcess)
                    {
                        status = WriteApplicationScript(component, scriptWriter);

                        if (status.Status != eStatus.SUCCESS)
                        {
                            // A failing component stops the loop, but teardown still runs, so the
                            // script is still closed out and the failing status is returned.
                            break;
                        }
                    }
                    ScriptGenerationTearDown(ref scriptWriter);
                }
                finally
                {
                    // Closing in finally releases the file even if a writer call throws.
                    scriptWriter.Close();
                }
            }
            else
            {
                status = new CommandStatus(eStatus.SUCCESS);
            }

            return status;
        }

        /// <summary>
        /// Method caller to cull contsinaiton componenets to ones that should be written to the application script
        /// </summary>
        /// <param name="lstComponents">list of componenets to cull</param>
        /// <returns>list of components to write to the script</returns>
        private List<Interfaces.Applications.Objects.IComponent> GetComponentsToProcess(List<Interfaces.Applications.Objects.IComponent> lstComponents)
        {
            List<Interfaces.Applications.Objects.IComponent> lstComponentsToProcess = new List<Interfaces.Applications.Objects.IComponent>();
            foreach (Interfaces.Applications.Objects.IComponent component in lstComponents)
            {
                if (ComponentShouldBeProcessed(component))
                {
                    lstComponentsToProcess.Add(component);
                }
            }

            return lstComponentsToProcess;
        }

        /// <summary>
        /// Method caller to get the text of a base application script
        /// </summary>
        /// <returns>base script text</returns>
        private static string BaseScriptText()
        {
            string strScriptText = "echo Torritix Inc. Auto-Generated Sample Bundle Execution Script";
            return strScriptText;
        }

        /// <summary>
        /// abstract methods that the base abstract command calls; individually defined per decendent command class
        /// </summary>

        protected abstract bool ComponentShouldBeProcessed(Interfaces.Applications.Objects.IComponent component);

        protected abstract void ScriptGenerationTearDown(ref StreamWriter scriptWriter);

        protected abstract Interfaces.Applications.Objects.IStatus WriteApplicationScript(Interfaces.Applications.Objects.IComponent component, StreamWriter scriptWriter);

        /// <summary>
        /// Setup receives the writer before any other text is written. Teardown receives it after
        /// the last component, even after a failure.
        /// </summary>
        protected abstract void ScriptGenerationSetup(ref StreamWriter swWriter);

        protected abstract string GetScriptFileName();

        protected abstract string GetLogFileName();
    }
}
