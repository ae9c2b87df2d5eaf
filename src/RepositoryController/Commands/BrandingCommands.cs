/*
 * Builds an HTML summary of a repository and writes it to a file: a table of devices, a table of
 * platforms, a table of operating systems, and one table per bundle showing driver and firmware
 * coverage for each device. Execute renders everything into one in-memory StringWriter through a
 * single HtmlTextWriter, calling the four Print sections in fixed order and then saving the
 * collected text. Each section creates its own controller from RepositoryControllerFactory,
 * gathers lists through controller searches and helper commands, and emits markup through small
 * helpers. Those helpers open and close tags on the writer's tag stack, so every begin must be
 * paired with the matching end.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using DownloadManager;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command that produces the report; it holds the repository to summarize, the output file path
    /// and the header text written at the top of the page.
    /// </summary>
    class PDKReadme : ICommand
    {
        IRepository m_Repository;
        string m_strOutFile;
        /// <summary>
        /// Default intro text used by the two-argument constructor; the three-argument constructor
        /// replaces it, and DocumentHeader writes it inside a blue label.
        /// </summary>
        string m_strHeaderText = "Summarized Information of the Devices, OS, and Platforms in your repository. " +
                                "Please examine repository in Torritix Repository Manager for more information.";

        public PDKReadme(IRepository repository, string strOutFile)
        {
            this.m_Repository = repository;
            this.m_strOutFile = strOutFile;
        }

        public PDKReadme(IRepository repository, string strOutFile, string strCustomHeaderText)
        {
            this.m_Repository = repository;
            this.m_strOutFile = strOutFile;
            this.m_strHeaderText = strCustomHeaderText;
        }

        #region ICommand Members

        /// <summary>
        /// Returns Success only when all four sections return Success, otherwise Failure with a
        /// generic message. The file is saved before that check, so a report with failed sections
        /// is still written. Exceptions from sections or from saving are not caught here; only the
        /// writer is disposed.
        /// </summary>
        public IStatus Execute()
        {
            bool bAllSucceeded;

            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(stringWriter);
            try
            {
                DocumentHeader(writer);
                // A section's status is whatever it assigned last to its own result variable, so
                // an earlier sub-step inside a section does not affect this flag.
                bAllSucceeded = PrintDevices(writer, m_Repository).Status == eStatus.Success;
                // The &= operator does not short-circuit, so every later section still runs and
                // writes its table even after an earlier one fails.
                bAllSucceeded &= PrintSystems(writer, m_Repository).Status == eStatus.Success;
                bAllSucceeded &= PrintOS(writer, m_Repository).Status == eStatus.Success;
                bAllSucceeded &= PrintBundle(writer, m_Repository).Status == eStatus.Success;
                SaveDocument(m_strOutFile, stringWriter);
                if (bAllSucceeded)
                {
                    return new CommandStatus(eStatus.Success);
                }
                else
                {
                    return new CommandStatus(eStatus.Failure, "The HTML Document Generation failed");
                }
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
            }
        }
        /// <summary>
        /// Searches the repository for components with a null search argument, maps them to their
        /// devices and writes a one-column table of device names. The returned status is the device
        /// lookup's, because it overwrites the component search result.
        /// </summary>
        public IStatus PrintDevices(HtmlTextWriter writer, IRepository repository)
        {
            IStatus result;

            List<IComponent> lstComponents = null;
            List<IDevice> lstDevices = new List<IDevice>();

            IController controller = RepositoryControllerFactory.CreateController();

            // Get lists of what we need to process
            result = controller.SearchRepositoryForComponents(null, repository, ref lstComponents);
            result = controller.GetDevicesForComponents(lstComponents, ref lstDevices);

            TableStart(writer, "List of Devices");

            foreach (IDevice objDevice in lstDevices)
            {
                RowStart(writer);
                WriteColumn(writer, objDevice.Name.ToString());
                RowEnd(writer);
            }
            TableEnd(writer);
            BreakTag(writer);
            return result;

        }

        /// <summary>
        /// Merges the platforms of the repository's components with the platforms declared by its
        /// bundles and lists each as "BrandName : ModelName". For example, component platform A
        /// plus bundle platforms A and B gives rows A then B. The returned status is the bundle
        /// platform command's, since each step overwrites result.
        /// </summary>
        public IStatus PrintSystems(HtmlTextWriter writer, IRepository repository)
        {
            IStatus result;

            List<IComponent> lstComponents = null;
            List<IBundle> lstBundles = null;
            List<IPlatform> lstPlatform = null;
            List<IPlatform> lstBundlePlatform = null;
            List<IDevice> lstDevices = new List<IDevice>();

            // Get lists of what we need to process
            IController controller = RepositoryControllerFactory.CreateController();
            // Bundles come from the m_Repository field and components from the parameter; Execute
            // passes m_Repository, so both refer to the same repository there.
            result = controller.SearchRepositoryForBundles(null, m_Repository, ref lstBundles);
            result = controller.SearchRepositoryForComponents(null, repository, ref lstComponents);

            //Get platform associated with the repository
            ICommand objPlatformCommandComp = new GetPlatforms(lstComponents, ref lstPlatform);
            result = CommandUtilities.RunCommand(objPlatformCommandComp, string.Empty, string.Empty);

            //Get Platform associated with supported systems in all bundles
            ICommand objPlatformCommandBund = new GetPlatformsForBundles(lstBundles, ref lstBundlePlatform);
            result = CommandUtilities.RunCommand(objPlatformCommandBund, string.Empty, string.Empty);
            // Appends bundle platforms not already present; Contains relies on IPlatform equality,
            // so duplicates are removed only where that equality matches them.
            if (lstBundlePlatform != null)
            {
                foreach (IPlatform objBundlePlatform in lstBundlePlatform)
                {
                    if (!lstPlatform.Contains(objBundlePlatform))
                    {
                        lstPlatform.Add(objBundlePlatform);
                    }
                }
            }

            TableStart(writer, "List of Platforms");
            if (lstPlatform != null)
            {
                foreach (IPlatform objPlatform in lstPlatform)
                {
                    if (lstPlatform.Count != 0)
                    {
                        RowStart(writer);
                        WriteColumn(writer, objPlatform.BrandName + " : " + objPlatform.ModelName);
                        RowEnd(writer);
                    }
                }
            }

            TableEnd(writer);
            BreakTag(writer);

            return result;

        }

        /// <summary>
        /// Merges operating systems supported by the repository's components with those supported
        /// by its bundles, appending bundle ones after component ones, and writes one Description
        /// per row. The returned status is GetOperatingSystems's, the last assigned.
        /// </summary>
        public IStatus PrintOS(HtmlTextWriter writer, IRepository repository)
        {
            IStatus result;
            // Declare some collections for search Results
            List<IComponent> lstCompComponents = null;
            List<IBundle> lstTmpBundle = null;
            List<IOperatingSystem> lstSevOses = null;
            List<IOperatingSystem> lstOperatingSystems = null;
            List<IDevice> lstDevices = new List<IDevice>();

            // Get lists of what we need to process
            IController controller = RepositoryControllerFactory.CreateController();
            result = controller.SearchRepositoryForBundles(null, m_Repository, ref lstTmpBundle);
            result = controller.SearchRepositoryForComponents(null, repository, ref lstCompComponents);

            //Get operating system supported by the bundles in the repositor
            ICommand objSeverOsCommand = new GetOSesForBundles(lstTmpBundle, ref lstSevOses);
            // The GetOSesForBundles constructor has already replaced lstSevOses with a new list
            // that this run fills, which is how the bundle results reach this method.
            result = CommandUtilities.RunCommand(objSeverOsCommand, string.Empty, string.Empty);

            //Get operating system supported by the components in the repository
            ICommand objOSCommand = new GetOperatingSystems(lstCompComponents, ref lstOperatingSystems);
            result = CommandUtilities.RunCommand(objOSCommand, string.Empty, string.Empty);

            // Only bundle OSes not already in the component list are added, so each operating
            // system appears once where IOperatingSystem equality matches.
            if (lstSevOses != null)
            {
                foreach (IOperatingSystem osLstSevOses in lstSevOses)
                {
                    if (!lstOperatingSystems.Contains(osLstSevOses))
                    {
                        lstOperatingSystems.Add(osLstSevOses);
                    }
                }
            }

            TableStart(writer, "List of Operating Systems");
            if (lstOperatingSystems != null)
            {
                foreach (IOperatingSystem objOSInTable in lstOperatingSystems)
                {
                    if (lstOperatingSystems.Count != 0)
                    {
                        RowStart(writer);
                        WriteColumn(writer, objOSInTable.Description.ToString());
                        RowEnd(writer);
                    }
                }
            }

            TableEnd(writer);
            BreakTag(writer);

            return result;

        }

        /// <summary>
        /// Writes one table per bundle: a title from GetPlatformName, a header row of three
        /// columns, then rows for the devices of each bundle component. Returns the last status
        /// assigned inside the loop, or the bundle search status when there are no bundles.
        /// </summary>
        public IStatus PrintBundle(HtmlTextWriter writer, IRepository repository)
        {
            IStatus result;

            List<IBundle> lstBundles = null;
            List<IDevice> lstDevices = null;
            List<IOperatingSystem> lstOperatingSystems = null;
            List<IPlatform> lstPlatform = null;
            List<IComponent> lstComponents = null;
            string strPlatform = null;

            IController controller = RepositoryControllerFactory.CreateController();

            result = controller.SearchRepositoryForBundles(null, m_Repository, ref lstBundles);

            if (lstBundles != null)
            {

                foreach (IBundle objBundle in lstBundles)
                {
                    // Wraps the current bundle in a one-element list because the helper commands
                    // and searches take lists, which keeps each bundle's platforms, OSes and
                    // components separate from the others.
                    List<IBundle> lstTempBundles = new List<IBundle>();
                    lstTempBundles.Add(objBundle);

                    ICommand objMainBundlePlatform = new GetPlatformsForBundles(lstTempBundles, ref lstPlatform);
                    result = CommandUtilities.RunCommand(objMainBundlePlatform, string.Empty, string.Empty);

                    ICommand objMainBundleOS = new GetOSesForBundles(lstTempBundles, ref lstOperatingSystems);
                    // GetOSesForBundles gives lstOperatingSystems a new list on every pass, so
                    // OSes from earlier bundles do not carry into this bundle's title.
                    result = CommandUtilities.RunCommand(objMainBundleOS, string.Empty, string.Empty);

                    controller.SearchBundlesForComponents(null, lstTempBundles, ref lstComponents);

                    strPlatform = GetPlatformName(lstTempBundles, lstPlatform, lstOperatingSystems);

                    // PrintHeader leaves the table open; TableEnd below closes it after all device
                    // rows for this bundle.
                    PrintHeader(writer, strPlatform);

                    if (lstComponents != null)
                    {
                        foreach (IComponent objBundleComponents in lstComponents)
                        {
                            List<IComponent> lstSingleComponent = new List<IComponent>();
                            lstSingleComponent.Add(objBundleComponents);
                            // Devices are looked up one component at a time, but DrvrFmwrPrint
                            // gets the whole bundle's component list as its search scope, so a
                            // device's Y or N reflects any matching component in the bundle.
                            result = controller.GetDevicesForComponents(lstSingleComponent, ref lstDevices);
                            {
                                DrvrFmwrPrint(lstDevices, lstComponents, writer);
                            }
                        }
                    }
                    TableEnd(writer);

                    BreakTag(writer);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one three-cell row: device name, then the driver and firmware flags, which
        /// WriteColumn centers.
        /// </summary>
        void OutputDevicesList(HtmlTextWriter writer, string strDeviceName, string strDrvr, string strFmwr)
        {

            RowStart(writer);
            WriteColumn(writer, strDeviceName);
            WriteColumn(writer, strDrvr);
            WriteColumn(writer, strFmwr);
            RowEnd(writer);

        }

        /// <summary>
        /// Opens a bundle table titled with strBundleName and adds the column header row, leaving
        /// the table open for device rows.
        /// </summary>
        private void PrintHeader(HtmlTextWriter writer, string strBundleName)
        {

            TableStart(writer, strBundleName);
            RowStart(writer);
            WriteColumnHeader(writer, "Device Information");
            WriteColumnHeader(writer, "Driver DUP");
            WriteColumnHeader(writer, "Firmware DUP");
            RowEnd(writer);
        }

        /// <summary>
        /// Builds a table title from only the first bundle and first platform, joining every OS
        /// with " and ". Example: bundle "B", platform brand "X" model "M", OSes "W1" and "W2" give
        /// "B : X : M : W1 and W2"; with no OSes it is "B : X : M", and with no platforms just "B".
        /// lstTempBundles must hold at least one bundle, and both other lists must be non-null
        /// because Count is read.
        /// </summary>
        private string GetPlatformName(List<IBundle> lstTempBundles, List<IPlatform> lstBundlePlatform, List<IOperatingSystem> lstOS)
        {

            string strLable = null;
            int firstObject = 0;
            if (lstBundlePlatform.Count != 0)
            {
                if (lstOS.Count != 0)
                {
                    firstObject = 0;
                    foreach (IOperatingSystem osObject in lstOS)
                    {

                        // firstObject only distinguishes the first OS, which starts the full
                        // label, from later ones, which are appended.
                        if (firstObject == 0)
                        {
                            strLable = lstTempBundles[0].Description.ToString() + " : " + lstBundlePlatform[0].BrandName + " : " + lstBundlePlatform[0].ModelName + " : " + osObject.Description.ToString();
                        }
                        else
                        {
                            strLable = strLable + " and " + osObject.Description.ToString();
                        }
                        firstObject = firstObject + 1;
                    }
                }
                else
                {
                    strLable = lstTempBundles[0].Description.ToString() + " : " + lstBundlePlatform[0].BrandName + " : " + lstBundlePlatform[0].ModelName;
                }
            }
            else
            {
                strLable = lstTempBundles[0].Description.ToString();
            }
            return strLable;
        }

        /// <summary>
        /// For each device, runs two searches over the bundle's components, one for type "Driver"
        /// and one for type "Firmware", each filtered by the device ID, and marks "Y" when a search
        /// returns any component. Example: a bundle with a driver for device D and no firmware
        /// gives the row "D | Y | N". When CreateSearch yields no search object, the row is written
        /// with both flags "N".
        /// </summary>
        void DrvrFmwrPrint(List<IDevice> lstDevices, List<IComponent> lstBundleComponents, HtmlTextWriter writer)
        {
            List<IComponent> lstResultDriverComponents = null;
            List<IComponent> lstResultFirmwareComponents = null;
            ISearch objSearch = null;
            string strDeviceName = null;
            string Drvr = "N";
            string Fmwr = "N";

            IController controller = RepositoryControllerFactory.CreateController();
            foreach (IDevice objDevice in lstDevices)
            {
                strDeviceName = objDevice.Name.ToString();
                controller.CreateSearch(ref objSearch);
                if (objSearch != null)
                {
                    objSearch.Criteria[eSearchCriteria.ComponentType] = "Driver";
                    objSearch.Criteria[eSearchCriteria.DeviceID] = objDevice.ID.ToString();
                    controller.SearchComponentsForComponents(objSearch, lstBundleComponents, ref lstResultDriverComponents);

                    if (lstResultDriverComponents.Count != 0)
                    {
                        Drvr = "Y";
                    }

                    objSearch = null;
                    controller.CreateSearch(ref objSearch);
                    objSearch.Criteria[eSearchCriteria.ComponentType] = "Firmware";
                    objSearch.Criteria[eSearchCriteria.DeviceID] = objDevice.ID.ToString();
                    controller.SearchComponentsForComponents(objSearch, lstBundleComponents, ref lstResultFirmwareComponents);

                    if (lstResultFirmwareComponents != null)
                    {
                        if (lstResultFirmwareComponents.Count != 0)
                        {
                            Fmwr = "Y";
                        }
                    }
                }
                OutputDevicesList(writer, strDeviceName, Drvr, Fmwr);

                // Reset after each row so one device's flags do not carry into the next device's
                // row.
                Drvr = "N";
                Fmwr = "N";

            }
        }

        /// <summary>
        /// Writes a title element and a blue label containing the header text followed by a line
        /// break; the output has no html or body wrapper elements.
        /// </summary>
        private void DocumentHeader(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Title);
            writer.Write(" Torritix Repository Systems and supported Devices Report");
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "blue");
            writer.RenderBeginTag("label");
            writer.Write(m_strHeaderText);
            writer.RenderBeginTag(HtmlTextWriterTag.Br);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// StreamWriter(path) creates the file or overwrites an existing one, and writes the
        /// rendered markup in one piece.
        /// </summary>
        void SaveDocument(string strOutFile, StringWriter stringWriter)
        {
            StreamWriter sw = new StreamWriter(strOutFile);
            string strValue = stringWriter.ToString();
            sw.Write(strValue);
            sw.Close();
        }

        /// <summary>
        /// The color style is added after the font tag opens, so HtmlTextWriter attaches it to the
        /// th element that opens next, not to the font element.
        /// </summary>
        void WriteColumnHeader(HtmlTextWriter writer, string strColumnText)
        {

            writer.RenderBeginTag(HtmlTextWriterTag.Font);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "blue");
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.Write(strColumnText);
            writer.RenderEndTag();
            writer.RenderEndTag();

        }

        /// <summary>
        /// Center-aligns cells whose text is exactly "N" or "Y", which are the flag values from
        /// DrvrFmwrPrint; any other text, such as a device name, stays unaligned. Null text throws
        /// on Equals.
        /// </summary>
        void WriteColumn(HtmlTextWriter writer, string strColumnText)
        {
            if (strColumnText.Equals("N") || strColumnText.Equals("Y"))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Align, "Center");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.Write(strColumnText);
            writer.RenderEndTag();

        }
        void RowStart(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        }

        /// <summary>
        /// RenderEndTag closes whatever tag is innermost, so this only ends a row when it is paired
        /// with RowStart; the empty WriteLine puts a line break in the markup.
        /// </summary>
        void RowEnd(HtmlTextWriter writer)
        {
            writer.RenderEndTag();
            writer.WriteLine("");
        }

        /// <summary>
        /// Opens a bordered table and writes a title row whose header cell spans three columns in
        /// red; as in WriteColumnHeader, the style and colspan are attached to the th. The table is
        /// left open for TableEnd.
        /// </summary>
        void TableStart(HtmlTextWriter writer, string strTableTitle)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "3");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "3");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            RowStart(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Font);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "3");
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.Write(strTableTitle);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.WriteLine("");
            RowEnd(writer);
        }

        /// <summary>
        /// Closes the innermost open tag, which is the table only if every row opened since
        /// TableStart has been ended.
        /// </summary>
        void TableEnd(HtmlTextWriter writer)
        {
            writer.RenderEndTag();
            writer.WriteLine("");
        }

        void BreakTag(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Br);
            writer.RenderEndTag();
        }

        #endregion

    }  // End main class
}  // End namespace
