/*
 * Wraps an operating-system DataRow and identifies it by the pair of OSCode and OSVendor columns,
 * which Equals against an OperatingSystemData or DataRow, the == operator and the hash code all
 * use. Its properties format raw columns for display, filling in defaults for a missing major
 * version and for an architecture of none.
 */
using System;
using Utilities.PDK;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class OperatingSystemData : DataRowWrapper, IOperatingSystem
    {
        public static implicit operator DataRow(OperatingSystemData os)
        {
            return os.GetDataRow();
        }

        /// <summary>
        /// Matches another OperatingSystemData or a DataRow by comparing OSCode and OSVendor as
        /// strings; an exception while reading either row, such as a missing column, makes the
        /// result false.
        /// </summary>
        public override bool Equals(object obj)
        {
            
            if (null != obj as OperatingSystemData)
            {
                OperatingSystemData objAsOperatingSystemData = obj as OperatingSystemData;
                bool bRet = false;
                try
                {
                    bRet = CompareOSes(this.GetDataRow(), objAsOperatingSystemData.GetDataRow());
                }
                catch (Exception)
                {
                    bRet = false;
                }
                return bRet;
            }
            else if (obj is DataRow)
            {

                bool bRet = false;
                try
                {
                    bRet = CompareOSes(this.GetDataRow(), obj as DataRow);
                }
                catch (Exception)
                {
                    bRet = false;
                }
                return bRet;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Both columns must match; OSCode is checked first and a mismatch there ends the
        /// comparison without reading OSVendor.
        /// </summary>
        private static bool CompareOSes(DataRow drOne, DataRow drTwo)
        {
            if (!drOne["OSCode"].ToString().Equals(drTwo["OSCode"].ToString()))
            {
                return false;
            }

            if (!drOne["OSVendor"].ToString().Equals(drTwo["OSVendor"].ToString()))
            {
                return false;
            }
                
            return true;
        }

        /// <summary>
        /// Same reference or same wrapped row is equal, exactly one null side is not, and otherwise
        /// the column comparison in Equals decides, so two different rows with the same code and
        /// vendor compare equal.
        /// </summary>
        public static bool operator ==(OperatingSystemData a, OperatingSystemData b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            if (ReferenceEquals(a.GetDataRow(), b.GetDataRow()))
            {
                return true;
            }

            if (a.Equals(b))
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(OperatingSystemData a, OperatingSystemData b)
        {

            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Joins code and vendor with a bar, so code WIN with vendor V hashes the string WIN|V,
            // consistent with the two columns Equals compares.
            string strHashKey = GetDataRow()["OSCode"] + "|" + GetDataRow()["OSVendor"];
            return strHashKey.GetHashCode();
        }
        #region IOperatingSystem Members

        // Static property to that allows a caller to get all of
        // the columns that they need for the PrimaryKeys
        // parameter to the columns.
        public static readonly string[] PrimaryKeys = PDKTableRelations.strArrReleaseOSesPrimaryKeyColumnNames;
        
        public string Vendor
        {
            get
            {
                return GetDataRowProperty("OSVendor");
            }
        }

        /// <summary>
        /// Combines MajorVersion and MinorVersion with a dot, so 6 and 1 give 6.1; when
        /// MajorVersion is null or empty the result is any and MinorVersion is not read.
        /// </summary>
        public string Version
        {
            get
            {
                string strMajVer = GetDataRowProperty("MajorVersion");
                if (string.IsNullOrEmpty(strMajVer))
                    strMajVer = "any";
                else
                    strMajVer = strMajVer + "." + GetDataRowProperty("MinorVersion");
                return strMajVer;
            }
        }

        /// <summary>
        /// The comparison with none is exact and case-sensitive; that value is reported as x86 and
        /// every other value passes through unchanged.
        /// </summary>
        public string Architecture
        {
            get
            {
                string strArch = GetDataRowProperty("OSArch");
                if (strArch.Equals("none"))
                {
                    strArch = "x86";
                }
                return strArch;
            }
        }

        public string Description
        {
            get
            {
                return GetDataRowProperty("OSDescription");
            }
        }
        #endregion

        public OperatingSystemData()
        {
        }

        public OperatingSystemData(DataRow drOperatingSystem)
            : base(drOperatingSystem)
        {
        }

        protected override void DoInvalidate()
        {
        }

        public string OSCode
        {
            get
            {
                return  GetDataRowProperty("OSCode");
            }
        }
    }
}
