/*
 * Holds a named search as a map from criteria to their string values.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class SearchObject : ISearch
    {
        Dictionary<eSearchCriteria, string> m_searchDictionary = new Dictionary<eSearchCriteria, string>();
        String m_strName = "";

        public SearchObject()
        {
        }

        /// <summary>
        /// Copies the name and each criterion into this object's own dictionary, so adding or
        /// removing criteria on the copy leaves the original unchanged.
        /// </summary>
        public SearchObject(SearchObject copy)
        {
            m_strName = copy.Name;
            foreach (KeyValuePair<eSearchCriteria, string> keyValuePair in copy.Criteria)
            {
                m_searchDictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
        #region ISearch Members
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        public Dictionary<eSearchCriteria, string> Criteria
        {
            get
            {
                return m_searchDictionary;
            }
            // Replaces the dictionary reference, so the object then shares it with the caller and
            // edits through either are seen by both.
            set
            {
                m_searchDictionary = value;
            }
        }
        #endregion
    }
}
