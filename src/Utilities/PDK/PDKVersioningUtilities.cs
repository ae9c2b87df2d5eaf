/*
 * Groups catalog rows by identity and orders each group newest first, with one shared routine for
 * FileInfo components and for Bundles. CreateDictionary joins a row's identity columns into a text
 * key, buckets rows under it, then replaces each bucket with a copy sorted descending by a version
 * comparison. Both comparisons go through CompareVersions, which weighs the dotted version part by
 * part and looks at the date column only on a full tie. CreateSupersedeDictionary builds on the
 * component grouping, while MakeHashKey stands apart and keys a whole row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Utilities.PDK
{
    /// <summary>
    /// Versions of components and bundles. A component's identity is its ShortName and FileTypeCode, a
    /// bundle's its BIOSID and OS; of one identity the newer has the higher VendorVersion (BundleVersion),
    /// dotted parts compared as numbers, then the later date.
    /// </summary>
    public static class PDKVersioningUtilities
    {
        private static readonly string[] s_strArrComponentIdentity = new string[] { "ShortName", "FileTypeCode" };
        private static readonly string[] s_strArrBundleIdentity = new string[] { "BIOSID", "OS" };

        /// <summary>
        /// A text key of the row's values; empty for a null row.
        /// </summary>
        public static string MakeHashKey(DataRow drRow)
        {
            return MakeHashKey(drRow, new string[0]);
        }

        /// <summary>
        /// A text key of the row's values but those of the excluded columns (named in any case).
        /// </summary>
        public static string MakeHashKey(DataRow drRow, string[] strArrExcludedColumns)
        {
            StringBuilder sbKey = new StringBuilder();
            if (drRow != null)
            {
                foreach (DataColumn dcColumn in drRow.Table.Columns)
                {
                    if (!strArrExcludedColumns.Any(strExcluded => string.Equals(strExcluded, dcColumn.ColumnName, StringComparison.OrdinalIgnoreCase)))
                    {
                        sbKey.Append(drRow[dcColumn].ToString());
                        // Each included value is followed by '|', in the table's column order:
                        // values A and 7 give "A|7|".
                        sbKey.Append('|');
                    }
                }
            }
            // A null row, or a row whose columns are all excluded, gives an empty key.
            return sbKey.ToString();
        }

        /// <summary>
        /// Component identity -> its FileInfo rows, newest first.
        /// </summary>
        public static Dictionary<string, List<DataRow>> CreateVersionDictionaryFromDataRows(DataRow[] arrRows)
        {
            return CreateDictionary(arrRows, s_strArrComponentIdentity, CompareComponentVersions);
        }

        /// <summary>
        /// Bundle identity -> its Bundles rows, newest first.
        /// </summary>
        public static Dictionary<string, List<DataRow>> CreateBundleDictionary(DataRow[] arrRows)
        {
            return CreateDictionary(arrRows, s_strArrBundleIdentity, CompareBundleVersions);
        }

        /// <summary>
        /// Each FileInfo row (once) -> the rows of the same component that are older.
        /// </summary>
        public static Dictionary<DataRow, List<DataRow>> CreateSupersedeDictionary(List<DataRow> lstRows)
        {
            Dictionary<DataRow, List<DataRow>> dicSupersedes = new Dictionary<DataRow, List<DataRow>>();
            // Distinct compares rows by reference and drops a row listed twice, since Add below
            // would throw on a repeated key.
            foreach (List<DataRow> lstVersions in CreateVersionDictionaryFromDataRows(lstRows.Distinct().ToArray()).Values)
            {
                foreach (DataRow drRow in lstVersions)
                {
                    // Older means strictly lower by the comparison, so a row never lists itself or
                    // a tied row. Versions 2.0, 1.10 and 1.9 give 2.0 -> [1.10, 1.9], 1.10 ->
                    // [1.9] and 1.9 -> [].
                    dicSupersedes.Add(drRow, lstVersions.Where(drOther => CompareComponentVersions(drRow, drOther) > 0).ToList());
                }
            }
            return dicSupersedes;
        }

        private static Dictionary<string, List<DataRow>> CreateDictionary(DataRow[] arrRows, string[] strArrIdentityColumns, Comparison<DataRow> compareVersions)
        {
            Dictionary<string, List<DataRow>> dicVersions = new Dictionary<string, List<DataRow>>();
            foreach (DataRow drRow in arrRows)
            {
                // A DBNull cell adds an empty part, so ShortName X with an empty FileTypeCode
                // gives "X|". A missing identity column throws.
                string strIdentity = string.Join("|", strArrIdentityColumns.Select(strColumn => drRow[strColumn].ToString()));
                List<DataRow> lstVersions = null;
                if (!dicVersions.TryGetValue(strIdentity, out lstVersions))
                {
                    lstVersions = new List<DataRow>();
                    dicVersions.Add(strIdentity, lstVersions);
                }
                lstVersions.Add(drRow);
            }

            // The keys are copied first so that the loop does not enumerate the dictionary it
            // writes to.
            foreach (string strIdentity in dicVersions.Keys.ToList())
            {
                // OrderByDescending is stable, so rows that compare equal keep their input order.
                dicVersions[strIdentity] = dicVersions[strIdentity].OrderByDescending(drRow => drRow, Comparer<DataRow>.Create(compareVersions)).ToList();
            }
            return dicVersions;
        }

        private static int CompareComponentVersions(DataRow drOne, DataRow drTwo)
        {
            return CompareVersions(drOne, drTwo, "VendorVersion", "ExternalPromoDate");
        }

        private static int CompareBundleVersions(DataRow drOne, DataRow drTwo)
        {
            return CompareVersions(drOne, drTwo, "BundleVersion", "dateTime");
        }

        private static int CompareVersions(DataRow drOne, DataRow drTwo, string strVersionColumn, string strDateColumn)
        {
            string[] strArrOne = drOne[strVersionColumn].ToString().Split('.');
            string[] strArrTwo = drTwo[strVersionColumn].ToString().Split('.');
            for (int i = 0; i < Math.Max(strArrOne.Length, strArrTwo.Length); i++)
            {
                // A missing trailing part counts as "0", so "1.2" ties with "1.2.0" and the date
                // decides.
                string strPartOne = i < strArrOne.Length ? strArrOne[i].Trim() : "0";
                string strPartTwo = i < strArrTwo.Length ? strArrTwo[i].Trim() : "0";
                long lOne, lTwo;
                // Parts that both parse as long compare as numbers, so "2.10" beats "2.9" at the
                // second part. Otherwise both parts compare as text ignoring case, and the first
                // unequal part decides.
                int iResult = long.TryParse(strPartOne, out lOne) && long.TryParse(strPartTwo, out lTwo)
                    ? lOne.CompareTo(lTwo)
                    : string.Compare(strPartOne, strPartTwo, StringComparison.OrdinalIgnoreCase);
                if (iResult != 0)
                {
                    return iResult;
                }
            }

            DateTime dtOne, dtTwo;
            // Dates parse with the invariant culture; if either fails, the raw texts compare
            // ordinally instead.
            if (DateTime.TryParse(drOne[strDateColumn].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dtOne)
                && DateTime.TryParse(drTwo[strDateColumn].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dtTwo))
            {
                return dtOne.CompareTo(dtTwo);
            }
            return string.CompareOrdinal(drOne[strDateColumn].ToString(), drTwo[strDateColumn].ToString());
        }
    }
}
