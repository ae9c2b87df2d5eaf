/*
 * Loads a saved search from an XML file into a search object that the constructor hands back to
 * the caller. The file must have a RepositoryFilter root with a Name attribute and FilterCriteria
 * children, the layout SaveSearch writes. Each criterion becomes an entry in the search's
 * Criteria, keyed by its CriteriaType.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using Utilities;

namespace RepositoryController.Commands
{
	internal class LoadSearch : ICommand
	{
		private string m_strURI;
		private ISearch m_search;

		/// <summary>
		/// Replaces the caller's search with a new SearchObject through the ref parameter, so the
		/// caller holds the same object that Execute later fills.
		/// </summary>
		public LoadSearch(string strURI, ref ISearch search)
		{
			m_strURI = strURI;
			search = new RepositoryController.Objects.SearchObject();
			m_search = search;
		}

		public IStatus Execute()
		{
			if (!File.Exists(m_strURI))
			{
				return new RepositoryController.Objects.CommandStatus(eStatus.Error, "File Not Found");
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				// Leaving the resolver null means external DTDs and entities are not fetched while
				// the file is parsed.
				doc.XmlResolver = null;
				doc.Load(m_strURI);

				XmlNodeList elemlist = doc.SelectNodes("./RepositoryFilter");

				XmlNode node = elemlist[0];

				m_search.Name = node.Attributes["Name"].Value;

				XmlNodeList list = node.SelectNodes("FilterCriteria");
				foreach (XmlNode n in list)
				{
				    string strType = n.Attributes["CriteriaType"].Value;
					string strValue = n.InnerText;
					// A criterion whose type is not an eSearchCriteria name (matched
					// case-insensitively) is logged and skipped, and the rest of the file still
					// loads.
					try
					{
						eSearchCriteria enCriteria = (eSearchCriteria)Enum.Parse(typeof(eSearchCriteria), strType, true);
						// Using the indexer rather than Add lets a later criterion of the same
						// type overwrite an earlier one.
						m_search.Criteria[enCriteria] = strValue;
					}
					catch (Exception ex) 
					{ 
						Debug.WriteLine(ex.Message, "LoadSearch.Execute()");
					}
				}
			}
			catch (Exception)
			{
				// A missing root element or Name or CriteriaType attribute throws inside the try
				// and ends up here.
				return new RepositoryController.Objects.CommandStatus(eStatus.Error, "File not properly Formatted");
			}

			return new RepositoryController.Objects.CommandStatus(eStatus.OK);
		}
	}
}
