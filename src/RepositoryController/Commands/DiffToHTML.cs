/*
 * Renders a comparison of two repositories into a single HTML report and saves it to disk. The
 * constructor stores the caller's component lists and version map as they are and settles the
 * output path. Execute builds the whole page in memory through one HtmlTextWriter: a head with a
 * title, then one table per non-null result in a fixed order (version, hash, removed, added), then
 * the closing tags. Only after the page is complete is the parent folder created and the text
 * written to the file. The helpers open and close tags in matched pairs, so their call order
 * decides the nesting.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using System.IO;
using System.Web.UI;
using Utilities;

namespace RepositoryController.Commands
{
    /// <summary>
    /// A command to output a generated diff between two repositories to a html file
    /// </summary>
    internal sealed class DiffToHTML : ICommand
    {
        #region Constructor

        public DiffToHTML(string strBaseRepositoryName, string strComparisonRepositoryName,List<IComponent> lstAddedResult, List<IComponent> lstRemovedResult, List<IComponent> lstHashDiffResult, Dictionary<IComponent, List<IComponent>> dicVersionDiffResult, string strOutFilePath)
        {
            this.strBaseRepositoryName = strBaseRepositoryName;
            this.strComparisonRepositoryName = strComparisonRepositoryName;
            this.lstAddedResult = lstAddedResult;
            this.lstRemovedResult = lstRemovedResult;
            this.lstHashDiffResult = lstHashDiffResult;
            this.dicVersionDiffResult = dicVersionDiffResult;
            this.strOutFilePath = strOutFilePath;

            // A null or empty path falls back to a relative file name, which resolves against the
            // process's current directory.
            if ((this.strOutFilePath == null) || (this.strOutFilePath == String.Empty))
            {
                this.strOutFilePath = "diff.html";
            }

        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the command to write a diff to html
        /// </summary>
        /// <returns>Status telling success or failure</returns>
        public IStatus Execute()
        {
            // No failure status is ever produced here; errors from building or writing the file
            // surface as exceptions instead.
            IStatus cmdStatus = new CommandStatus(eStatus.Success);

            // The page is buffered in a string so that no file is created if rendering throws
            // partway through.
            StringWriter writer = new StringWriter();
            using (HtmlTextWriter htmlWriter = new HtmlTextWriter(writer))
            {
                DiffHTMLStart(htmlWriter);
                // A null result skips its table entirely, while an empty list still emits a table
                // holding only its title and header rows.
                if (dicVersionDiffResult != null)
                {
                    OutputVersionDiff(htmlWriter, "Version Differences", dicVersionDiffResult);
                }

                if (lstHashDiffResult != null)
                {
                    OutputComponentList(htmlWriter, "Hash Differences", lstHashDiffResult);
                }
                if (lstRemovedResult != null)
                {
                    OutputComponentList(htmlWriter, "Removed Components", lstRemovedResult);
                }
                if (lstAddedResult != null)
                {
                    OutputComponentList(htmlWriter, "Added Components", lstAddedResult);
                }
                DiffHTMLEnd(htmlWriter);
            }

            //Now write it out to the file specified
            DirectoryInfo outFilePathAsDirInfo = new DirectoryInfo(strOutFilePath);
            // DirectoryInfo is used only to resolve the full path of the containing folder; for
            // the default "diff.html" this is the current directory.
            string nestedFoldersString = outFilePathAsDirInfo.Parent.FullName;

            Utilities.FileIOOperations.ConstructNestedFoldersIfNeeded(nestedFoldersString);

            // The writer is closed only on the success path, so an exception from Write leaves the
            // file handle open until it is finalized.
            StreamWriter fileWriter = new StreamWriter(strOutFilePath);
            string strFinalHtml = writer.ToString();
            fileWriter.Write(strFinalHtml);
            fileWriter.Close();
            
            return cmdStatus;
        }

        #endregion


        #region Helper Functions

        /// <summary>
        /// Each table holds a title row, a header row and then one row per component, with four
        /// cells in each row.
        /// </summary>
        private void OutputComponentList(HtmlTextWriter writer, string title, List<IComponent> lstComponents)
        {
            TableStart(writer, title);
            RowStart(writer);
            WriteColumn(writer, "File Name");
            WriteColumn(writer, "Release Date");
            WriteColumn(writer, "Update Type");
            WriteColumn(writer, "Criticality");
            RowEnd(writer);
            if (lstComponents != null)
            {
                foreach(IComponent component in lstComponents)
                {
                    RowStart(writer);
                    WriteColumn(writer, component.FileName);
                    WriteColumn(writer, component.Date);
                    WriteColumn(writer, component.UpdateType);
                    WriteColumn(writer, component.Urgency);
                    RowEnd(writer);
                }
            }

            TableEnd(writer);
        }

        /// <summary>
        /// Each key may yield several rows, one per entry in its list; a key whose list has two
        /// entries produces two rows that repeat the key's values.
        /// </summary>
        private void OutputVersionDiff(HtmlTextWriter writer, string title, Dictionary<IComponent,List<IComponent>> dicVersionDiffResult)
        {
            TableStart(writer, title);
            RowStart(writer);
            WriteColumn(writer, "Base File Name");
            WriteColumn(writer, "Comparison File Name");
            WriteColumn(writer, "Base Version");
            WriteColumn(writer, "Comparison Version");
            WriteColumn(writer, "Base Release Date");
            WriteColumn(writer, "Comparison Release Date");
            WriteColumn(writer, "Base Update Type");
            WriteColumn(writer, "Comparison Update Type");
            WriteColumn(writer, "Base Criticality");
            WriteColumn(writer, "Comparison Criticality");
            RowEnd(writer);

            if (dicVersionDiffResult != null)
            {
                foreach (KeyValuePair<IComponent, List<IComponent>> map in dicVersionDiffResult)
                {
                    IComponent key = map.Key;
                    // Within each pair of columns, the list entry fills the column labeled Base
                    // and the dictionary key fills the column labeled Comparison.
                    foreach(IComponent comparison in map.Value)
                    {
                        RowStart(writer);
                        WriteColumn(writer, comparison.FileName);
                        WriteColumn(writer, key.FileName);
                        WriteColumn(writer, comparison.Version);
                        WriteColumn(writer, key.Version);
                        WriteColumn(writer, comparison.Date);
                        WriteColumn(writer, key.Date);
                        WriteColumn(writer, comparison.UpdateType);
                        WriteColumn(writer, key.UpdateType);
                        WriteColumn(writer, comparison.Urgency);
                        WriteColumn(writer, key.Urgency);
                        RowEnd(writer);
                    }
                }
            }
            TableEnd(writer);
        }

        /// <summary>
        /// Html and Body are left open here and must be closed by DiffHTMLEnd, since RenderEndTag
        /// always closes the most recently opened tag.
        /// </summary>
        private void DiffHTMLStart(HtmlTextWriter writer)
        { 
            writer.RenderBeginTag(HtmlTextWriterTag.Html);
          writer.RenderBeginTag(HtmlTextWriterTag.Head);
            writer.RenderBeginTag(HtmlTextWriterTag.Title);
                // A null name leaves its part blank; with base "A" and no comparison name, the
                // title reads " Diff Report for Base: A    Comparison: ".
                string strTitle = " Diff Report for Base: ";
                if (strBaseRepositoryName != null )
                {
                    strTitle += strBaseRepositoryName;
                }
                strTitle += "    ";
                strTitle += "Comparison: ";
                if (strComparisonRepositoryName != null)
                {
                    strTitle += strComparisonRepositoryName;
                }
                writer.WriteEncodedText(strTitle);
            // This closes Title, and the next RenderEndTag closes Head, which keeps Body outside
            // the head element.
            writer.RenderEndTag();
            writer.WriteLine("");
            writer.RenderEndTag();
            writer.WriteLine("");
          writer.RenderBeginTag(HtmlTextWriterTag.Body);
        }

        /// <summary>
        /// The first RenderEndTag closes Body and the second closes Html, matching the order in
        /// which DiffHTMLStart opened them.
        /// </summary>
        private void DiffHTMLEnd(HtmlTextWriter writer)
        { 
            writer.RenderEndTag();
            writer.WriteLine("");
            writer.RenderEndTag();
            writer.WriteLine("");
        }

        /// <summary>
        /// The text is HTML-encoded, so markup characters in file names show up literally; a null
        /// value produces an empty cell, which keeps every row the same width.
        /// </summary>
        private void WriteColumn(HtmlTextWriter writer, string strColumnText)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (strColumnText != null)
                {
                    writer.WriteEncodedText(strColumnText);
                }
            writer.RenderEndTag();
        }

        private void RowStart(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
        }

        private void RowEnd(HtmlTextWriter writer)
        {
            writer.RenderEndTag();
            writer.WriteLine("");
        }

        /// <summary>
        /// Only the Table element is left open after this returns; the title row is fully closed
        /// inside this method.
        /// </summary>
        private void TableStart(HtmlTextWriter writer, string strTableTitle)
        {
           writer.RenderBeginTag(HtmlTextWriterTag.Table);
            RowStart(writer);
            // The title sits in a single header cell, so it spans only the first column rather
            // than the full width of the table.
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
             if (strTableTitle != null)
             {
                 writer.WriteEncodedText(strTableTitle);
             }
            writer.RenderEndTag();
            writer.WriteLine("");
            RowEnd(writer);
        }

        /// <summary>
        /// This must be the next unmatched close after TableStart, otherwise it would close some
        /// other open element instead of the table.
        /// </summary>
        private void TableEnd(HtmlTextWriter writer)
        { 
           writer.RenderEndTag();
           writer.WriteLine("");
        }

        #endregion 

        #region Data

        private string strBaseRepositoryName;
        private string strComparisonRepositoryName;

        /// <summary>
        /// These lists are shared with the caller rather than copied, so changes the caller makes
        /// before Execute runs appear in the report.
        /// </summary>
        private List<IComponent> lstAddedResult;
        private List<IComponent> lstRemovedResult;
        private List<IComponent> lstHashDiffResult;
        private Dictionary<IComponent, List<IComponent>> dicVersionDiffResult;

        /// <summary>
        /// This always holds a non-empty path after construction.
        /// </summary>
        private string strOutFilePath;

        #endregion
    }
}
