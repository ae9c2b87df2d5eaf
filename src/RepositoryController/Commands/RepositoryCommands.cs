/*
 * Writes the repository's data set, from GetDataSetCopy, to the target path as catalog XML after
 * setting its base location and updating its catalog paths. Failures are returned as an Exception
 * status instead of being thrown.
 */
using System;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Writers;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    class SaveRepositoryXML : ICommand
    {
        string m_strTarget;
        string m_strBaseLocation;
        Repository m_objRepository;

		public SaveRepositoryXML(string strTarget, string strBaseLocation, IRepository repository)
		{
			m_strTarget = strTarget;
			m_strBaseLocation = strBaseLocation;
			// The as cast yields null for an IRepository that is not a Repository, which Execute
			// reports as an Exception status.
			m_objRepository = repository as Repository;
		}

		#region ICommand Members

        public IStatus Execute()
        {
            // This default stays in place when WriteCatalogXml returns false, so a failed write is
            // reported as Exception with this generic message.
            IStatus retVal = new CommandStatus(eStatus.Exception, "Exception occurred while saving repository XML");

            if (m_objRepository != null)
            {
                try
                {
                    DataSet repository = m_objRepository.GetDataSetCopy();

					// Update base location values
                    PDKUtilities.SetBaseLocation(m_strBaseLocation, repository);

					// Ready to write the catalog out
                    PDKRepositoryWriter writer = new PDKRepositoryWriter(repository);

					// Ensure all catalog paths are absolute
					PDKRepositoryWriter.UpdateBaseLocations(repository);

                    if (writer.WriteCatalogXml(m_strTarget))
                    {
                        retVal = new CommandStatus(eStatus.Success, "");
                    }
                }
                catch (Exception e)
                {
                    // Any exception during preparation or writing becomes an Exception status
                    // carrying its message.
                    retVal = new CommandStatus(eStatus.Exception, e.Message);
                }
            }
            else
            {
                retVal = new CommandStatus(eStatus.Exception, "Null object reference: parameter name 'repository'");
            }

            return retVal;
        }
        #endregion
    }
}
