using System;
using System.Collections.Generic;
using System.Data;
using Utilities.PDK;

namespace Utilities
{
    /// <summary>
    /// Row searches and DataSet merges.
    /// </summary>
    public static class TableOperations
    {
        /// <summary>
        /// Sets a column of a row.
        /// </summary>
        public static void AddValueToDataRow(ref DataRow drRow, string strColumnName, string strValue)
        {
            drRow[strColumnName] = strValue;
        }

        /// <summary>
        /// The rows in which one of the listed columns contains the text, ignoring case.
        /// </summary>
        public static List<DataRow> Search(string strSearchText, DataRow[] arrRows, List<string> lstColumns)
        {
            List<DataRow> lstResults = new List<DataRow>();
            foreach (DataRow drRow in arrRows)
            {
                if (SearchDataRow(strSearchText, drRow, lstColumns))
                {
                    lstResults.Add(drRow);
                }
            }
            return lstResults;
        }

        /// <summary>
        /// Whether one of the listed columns of the row contains the text, ignoring case.
        /// </summary>
        public static bool SearchDataRow(string strSearchText, DataRow drRow, List<string> lstColumns)
        {
            foreach (string strColumn in lstColumns)
            {
                if (drRow.Table.Columns.Contains(strColumn)
                    && drRow[strColumn].ToString().IndexOf(strSearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the source's tables, columns and rows to the target. A source row that the target
        /// already holds (same default key values; all values where a table has no key) is not added;
        /// unless bPreserveChanges, the target's row takes the source's values.
        /// </summary>
        /// <returns>the target</returns>
        public static DataSet MergeDataSet(DataSet dsTarget, DataSet dsSource, bool bPreserveChanges)
        {
            foreach (DataTable dtSource in dsSource.Tables)
            {
                if (!dsTarget.Tables.Contains(dtSource.TableName))
                {
                    dsTarget.Tables.Add(dtSource.Clone());
                }
                DataTable dtTarget = dsTarget.Tables[dtSource.TableName];

                List<string> lstSourceColumns = new List<string>();
                foreach (DataColumn dcSource in dtSource.Columns)
                {
                    if (!dtTarget.Columns.Contains(dcSource.ColumnName))
                    {
                        dtTarget.Columns.Add(dcSource.ColumnName, dcSource.DataType);
                    }
                    lstSourceColumns.Add(dcSource.ColumnName);
                }
                string[] strArrKeyColumns = PDKTableRelations.GetPrimaryKeyColumnNames(dtTarget.TableName) ?? lstSourceColumns.ToArray();

                Dictionary<string, DataRow> dicTargetRows = new Dictionary<string, DataRow>();
                foreach (DataRow drTarget in dtTarget.Rows)
                {
                    dicTargetRows[MakeRowKey(drTarget, strArrKeyColumns)] = drTarget;
                }

                foreach (DataRow drSource in dtSource.Rows)
                {
                    string strKey = MakeRowKey(drSource, strArrKeyColumns);
                    DataRow drTarget = null;
                    bool bExisting = dicTargetRows.TryGetValue(strKey, out drTarget);
                    if (bExisting && bPreserveChanges)
                    {
                        continue;
                    }
                    if (!bExisting)
                    {
                        drTarget = dtTarget.NewRow();
                    }

                    foreach (DataColumn dcSource in dtSource.Columns)
                    {
                        drTarget[dcSource.ColumnName] = drSource[dcSource];
                    }

                    if (!bExisting)
                    {
                        dtTarget.Rows.Add(drTarget);
                        dicTargetRows.Add(strKey, drTarget);
                    }
                }
            }
            return dsTarget;
        }

        private static string MakeRowKey(DataRow drRow, string[] strArrColumns)
        {
            return string.Join("\u001f", Array.ConvertAll(strArrColumns, strColumn => drRow[strColumn].ToString()));
        }
    }
}
