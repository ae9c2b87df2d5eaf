/*
 * Base for objects that wrap one DataRow and read and write its columns as strings. The row is
 * absent after the parameterless constructor or after Invalidate. Invalidate clears the row and
 * then calls the subclass's DoInvalidate.
 */
using System;
using System.Data;

namespace RepositoryController.Objects
{
    abstract class DataRowWrapper
    {
        public Repository Repository { get; set; }

        private DataRow m_drDataRow = null;
        
        abstract protected void DoInvalidate();

        public DataRowWrapper()
        {
            this.SetDataRow(null);
        }

        /// <summary>
        /// Rejects null, so objects built this way start with a row.
        /// </summary>
        public DataRowWrapper(DataRow drRow)
        {
            if (drRow == null)
            {
                throw new ArgumentNullException("drRow");
            }

            this.SetDataRow(drRow);
        }

        public DataRow GetDataRow()
        {
            return this.m_drDataRow;
        }

        public string GetDataRowProperty(string strPropertyName)
        {
            string strProperty = null;

            // Returns null when there is no row or when the lookup throws, for example on an
            // unknown column name. A DBNull cell passes the null check and yields an empty string.
            try {
                if (this.m_drDataRow != null && this.m_drDataRow[strPropertyName] != null)
                {
                    strProperty = this.m_drDataRow[strPropertyName].ToString();
                }
            }
            catch (Exception)
            {
                strProperty = null;
            }

            return strProperty;
        }

        public void SetDataRowProperty(string strPropertyName, string strValue)
        {
            // Unlike the getter, this has no guard, so it needs a row to be set.
            this.m_drDataRow[strPropertyName] = strValue;
        }

        public void SetDataRow(DataRow drRow)
        {
            this.m_drDataRow = drRow;
        }
        public void Invalidate()
        {
            this.m_drDataRow = null;
            this.DoInvalidate();
        }
    }
}
