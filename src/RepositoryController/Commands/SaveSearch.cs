/*
 * Writes a search to an XML file: a RepositoryFilter root with the search's Name, plus one
 * FilterCriteria element per criterion holding the enum name as CriteriaType and the value as
 * text. LoadSearch reads this same layout back.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using Utilities;

namespace RepositoryController.Commands
{
	internal class SaveSearch : ICommand
	{
		private string m_strURI;
		private ISearch m_search;

		public SaveSearch(string strURI, ISearch search)
		{
			m_strURI = strURI;
			m_search = search;
		}

		public IStatus Execute()
		{
			// Exceptions from writing the file are not caught here, so they reach the caller
			// instead of becoming an Error status.
			SerializeSearch(m_strURI, m_search);
			return new RepositoryController.Objects.CommandStatus(eStatus.OK);
		}

		private static void SerializeSearch(string strURI, ISearch search)
		{
			Dictionary<eSearchCriteria, string> dic = search.Criteria;

			XmlDocument doc = XmlUtilites.GenerateEmptyUTF8XmlDocument();
			

			XmlElement xmlRepositoryFilter = doc.CreateElement("RepositoryFilter");
			xmlRepositoryFilter.SetAttribute("Name", search.Name);

			foreach (var pair in search.Criteria)
            {
                XmlElement xmlFilter = doc.CreateElement("FilterCriteria");
                // Writing the enum name lets LoadSearch parse it back with Enum.Parse.
                xmlFilter.SetAttribute("CriteriaType", pair.Key.ToString());
				xmlFilter.InnerText = pair.Value;
				xmlRepositoryFilter.AppendChild(xmlFilter);
			}

			doc.AppendChild(xmlRepositoryFilter);

			// Replaces any existing file at the path.
			doc.Save(strURI);
		}
	}
}
