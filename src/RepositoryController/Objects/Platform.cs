/*
 * Wraps a system DataRow and identifies it by its BIOSID column, compared as a string by Equals
 * against a Platform or DataRow, the == operator and the hash code. Its properties read brand,
 * model and BIOS identifier directly and derive the form factor from the model name.
 */
using System;
using Utilities.PDK;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class Platform : DataRowWrapper, IPlatform
    {

        public static implicit operator DataRow(Platform platform)
        {
            return platform.GetDataRow();
        }

        /// <summary>
        /// Matches another Platform or a DataRow when the BIOSID strings are equal; an exception
        /// while reading the column yields false rather than propagating.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (null != obj as Platform)
            {
                Platform objAsPlatform = obj as Platform;
                bool bRet = false;
                try
                {
                    bRet = CompareBIOSIDs(this.GetDataRow(), objAsPlatform.GetDataRow());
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
                    bRet = CompareBIOSIDs(this.GetDataRow(), obj as DataRow);
                }
                catch (Exception)
                {
                    bRet = false;
                }
                return bRet;
            }

            return base.Equals(obj);
        }
        private static bool CompareBIOSIDs(DataRow drOne, DataRow drTwo)
        {
            if (drOne["BIOSID"].ToString().Equals(drTwo["BIOSID"].ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Equal on the same reference or same wrapped row, unequal when exactly one side is null,
        /// and otherwise decided by the BIOSID comparison in Equals.
        /// </summary>
        public static bool operator ==(Platform a, Platform b)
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

        public static bool operator !=(Platform a, Platform b)
        {

            return !(a == b);
        }

        /// <summary>
        /// Hashes the BIOSID string, matching the column Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            string strHashKey = GetDataRow()["BIOSID"].ToString();
            return strHashKey.GetHashCode();
        }
        #region IPlatform Members

        // Static property to that allows a caller to get all of
        // the columns that they need for the PrimaryKeys
        // parameter to the columns.
        public static readonly string[] PrimaryKeys = PDKTableRelations.strArrReleaseSystemsPrimaryKeyColumnNames;

        public string BrandName
        {
            get
            {
                return GetDataRowProperty("BrandName");
            }
        }

        public string ModelName
        {
            get
            {
                return GetDataRowProperty("ModelName");
            }
        }

        /// <summary>
        /// Passes ModelName to a helper that maps a system name to a system type and returns that
        /// type's string form; the value is computed on each read rather than taken from a column.
        /// </summary>
        public string FormFactor
        {
            get
            {
                string strSystemName = GetDataRowProperty("ModelName");
                return TorritixPlatform.GetSystemTypeFromSystemName(strSystemName).ToString();
            }
        }

        public string BiosID
        {
            get
            {
                return GetDataRowProperty("BIOSID");
            }
        }
        #endregion

        public Platform()
        {
        }

        public Platform(DataRow drSystemRow)
            : base(drSystemRow)
        {
        }

        /// <summary>
        /// Nothing is cached beyond the row, so invalidation has nothing to clear.
        /// </summary>
        protected override void DoInvalidate()
        {
        }
    }

}
