/*
 * Wraps a device DataRow and treats two devices as the same when their DeviceGenID columns match
 * as strings, which drives Equals against a Device or DataRow, the == operator and the hash code
 * alike. It also carries an in-memory list of PCI information strings that callers fill with
 * AddPCIInfo and that invalidation clears.
 */
using System;
using System.Collections.Generic;
using Utilities.PDK;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class Device : DataRowWrapper, IDevice
    {

        public static implicit operator DataRow(Device device)
        {
            return device.GetDataRow();
        }

        /// <summary>
        /// Compares DeviceGenID of this row with another Device's row or with a DataRow; any
        /// exception while reading the columns, such as a missing column, yields false instead of
        /// propagating.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (null != obj as Device)
            {
                Device objAsDevice = obj as Device;
                bool bRet = false;
                try
                {
                    bRet = CompareDeviceGenIDs(this.GetDataRow(), objAsDevice.GetDataRow());
                }
                catch (Exception)
                {
                    bRet = false;
                }
                return bRet;
            }
            else if (obj is DataRow)
            {
                bool bRet =false;
                try
                {
                  bRet = CompareDeviceGenIDs(this.GetDataRow(), obj as DataRow);
                }
                catch (Exception)
                {
                    bRet = false;
                }
                return bRet;
            } 
            return base.Equals(obj);
        }
        private static bool CompareDeviceGenIDs(DataRow drOne, DataRow drTwo)
        {
            if (drOne["DeviceGenID"].ToString().Equals(drTwo["DeviceGenID"].ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Short-circuits on the same reference or the same wrapped row, returns false when exactly
        /// one side is null, and otherwise falls back to the DeviceGenID comparison in Equals, so
        /// distinct rows with equal IDs compare equal.
        /// </summary>
        public static bool operator ==(Device a, Device b)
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

        public static bool operator !=(Device a, Device b)
        {

            return !(a == b);
        }

        /// <summary>
        /// Hashes the DeviceGenID string, so devices that Equals matches by ID also share a hash
        /// code.
        /// </summary>
        public override int GetHashCode()
        {
            string strHashKey = GetDataRow()["DeviceGenID"].ToString();
            return strHashKey.GetHashCode();
        }
        #region IDevice Members

        // Static property to that allows a caller to get all of
        // the columns that they need for the PrimaryKeys
        // parameter to the columns.
        public static readonly string[] PrimaryKeys = PDKTableRelations.strArrComponentInfoPrimaryKeyColumnNames;

        public string Name
        {
            get
            {
                return GetDataRowProperty("DeviceName");
            }
        }

        /// <summary>
        /// Not backed by the row; the PCI strings live only in this object.
        /// </summary>
        List<string> m_strLstPCIInfoList = new List<string>();
        /// <summary>
        /// Returns a new copy on each call, so changes to the returned list are not stored; use
        /// AddPCIInfo and ClearPCIInfo instead.
        /// </summary>
        public List<string> PCIInfo
        {
            get
            {
                return new List<string>(m_strLstPCIInfoList);
            }
        }
        #endregion

        public Device()
        {
        }

        public Device(DataRow drDeviceRow)
            : base(drDeviceRow)
        {
        }

        public void AddPCIInfo(string strPCIInfo)
        {
            m_strLstPCIInfoList.Add(strPCIInfo);
        }

        public void ClearPCIInfo()
        {
            m_strLstPCIInfoList.Clear();
        }
        protected override void DoInvalidate()
        {
            ClearPCIInfo();
        }

        public string ID
        {
            get
            {
                return GetDataRowProperty("DeviceGenID");
            }
        }
    }
}
