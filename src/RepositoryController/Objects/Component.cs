/*
 * Wraps one file-information DataRow as a repository component, reading its descriptive fields
 * through named columns and keeping in-memory lists of the bundles, operating systems, devices and
 * platforms linked to it. Identity rests on the wrapped row instance: Equals against a Component
 * or DataRow, the == operator and the hash code all use it, and the implicit conversion hands the
 * row back. The association lists start empty in Init, grow through the Associate methods without
 * duplicates, and are emptied when the wrapper is invalidated.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Utilities.PDK;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Objects
{
    internal class Component : DataRowWrapper, IComponent, IFileAsset
    {
        #region Constructors
        public Component()
        {
            Init();
        }

        public Component(DataRow drFileInfoTableRow)
            :base(drFileInfoTableRow)
        {
            Init();
        }

        /// <summary>
        /// Called by both constructors so the four association lists are never null, whether or not
        /// a row was supplied.
        /// </summary>
        private void Init()
        {
            m_lstOperatingSystems = new List<IOperatingSystem>();
            m_lstDevices = new List<IDevice>();
            m_lstPlatforms = new List<IPlatform>();
            m_lstBundles = new List<IBundle>();
        }
        #endregion
        #region Conversion and Equality Members

        
        /// <summary>
        /// Yields null for a null component instead of dereferencing it, so a component can be
        /// passed wherever a DataRow is expected.
        /// </summary>
        public static implicit operator DataRow(Component component)
        {
            DataRow drRet = null;

            if (component != null)
            {
                drRet = component.GetDataRow();
            }

            return drRet;
        }

        /// <summary>
        /// A Component or a DataRow counts as equal only when it is the very row instance this
        /// wrapper holds, since DataRow does not overload ==; two separate rows with identical
        /// values are not equal. Any other argument type falls through to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null != obj as Component)
            {
                Component objAsComponent = obj as Component;
                if (this.GetDataRow() == objAsComponent.GetDataRow())
                {
                    return true;
                }
                return false;
            }
            else if (obj is DataRow)
            {
                DataRow objAsDataRow = obj as DataRow;
                if (this.GetDataRow() == objAsDataRow)
                {
                    return true;
                }
                return false;
            } 
            return base.Equals(obj);
        }

        /// <summary>
        /// Checks run in order: same reference or both null gives true, exactly one null gives
        /// false, otherwise the wrappers are equal only when they hold the same DataRow instance.
        /// The casts to object keep the null checks from calling this operator recursively.
        /// </summary>
        public static bool operator ==(Component a, Component b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if ((object)a == null && (object)b == null)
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

            return false;
        }

        public static bool operator !=(Component a, Component b)
        {

            return !(a == b);
        }

        /// <summary>
        /// Hashes the wrapped row instance, matching Equals, which also treats only the same row as
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return GetDataRow().GetHashCode();
        }
        #endregion
        #region IComponent Members

        public static readonly string[] PrimaryKeys = PDKTableRelations.strArrFileInfoPrimaryKeyColumnNames;

        /// <summary>
        /// Returns a read-only view over the live list, so callers see later associations but must
        /// use AssociateBundle or DisassociateBundle to change it.
        /// </summary>
        public ICollection<IBundle> Bundles
        {
            get
            {
                return m_lstBundles.AsReadOnly();
            }
        }
        /// <summary>
        /// Returns false when the bundle was not in the list; List.Remove matches with the bundle's
        /// Equals and removes only the first match, though AssociateBundle keeps entries unique
        /// anyway.
        /// </summary>
        public bool DisassociateBundle(IBundle bundleToRemove)
        {
            return m_lstBundles.Remove(bundleToRemove);
        }
        /// <summary>
        /// Adds the bundle only when no equal entry exists and reports whether it was added; a
        /// second call with the same bundle returns false and leaves the list unchanged. The other
        /// Associate methods follow the same rule for their lists.
        /// </summary>
        public bool AssociateBundle(IBundle bundleObject)
        {
            bool bRet = false;
            if (!m_lstBundles.Contains(bundleObject))
            {
                m_lstBundles.Add(bundleObject);
                bRet = true;
            }
            return bRet;
        }

        public ICollection<IOperatingSystem> OperatingSystems
        {
            get
            {
                return m_lstOperatingSystems.AsReadOnly();
            }
        }
        public bool AssociateOperatingSystem(IOperatingSystem osObject)
        {
            bool bRet = false;
            if (!m_lstOperatingSystems.Contains(osObject))
            {
                m_lstOperatingSystems.Add(osObject);
                bRet = true;
            }
            return bRet;
        }

        public ICollection<IDevice> Devices
        {
            get
            {
                return m_lstDevices.AsReadOnly();
            }
        }
        public bool AssociateDevice(IDevice deviceObject)
        {
            bool bRet = false;
            if (!m_lstDevices.Contains(deviceObject))
            {
                m_lstDevices.Add(deviceObject);
                bRet = true;
            }
            return bRet;
        }

        public ICollection<IPlatform> Platforms
        {
            get
            {
                return m_lstPlatforms.AsReadOnly();
            }
        }

        public bool AssociatePlatform(IPlatform platformObject)
        {
            bool bRet = false;
            if (!m_lstPlatforms.Contains(platformObject))
            {
                m_lstPlatforms.Add(platformObject);
                bRet = true;
            }
            return bRet;
        }

        public string FileTypeCode
        {
            get
            {
                return GetDataRowProperty("FileTypeCode");
            }
        }

        public string ShortName
        {
            get
            {
                return GetDataRowProperty("ShortName");
            }
        }

        public string FileName
        {
            get
            {
                return GetDataRowProperty("FileName");
            }
        }

        /// <summary>
        /// Reads the BriefDescription column; here and in several properties below, the column
        /// string, not the property name, is what must match the table.
        /// </summary>
        public string Description
        {
            get
            {
                return GetDataRowProperty("BriefDescription");
            }
        }

        public string Urgency
        {
            get
            {
                return GetDataRowProperty("UrgencyDescription");
            }
        }

        public string UpdateType
        {
            get
            {
                return GetDataRowProperty("ProjectTypeDescription");
            }
        }

        public string UpdateTypeCode
        {
            get
            {
                return GetDataRowProperty("TypeCode");
            }
        }

        public string Category
        {
            get
            {
                return GetDataRowProperty("CategoryName");
            }
        }

        public string CategoryDescription
        {
            get
            {
                return GetDataRowProperty("PluginDescription");
            }
        }

        /// <summary>
        /// Reads the same FileTypeCode column as FileTypeCode, so both properties return the same
        /// value.
        /// </summary>
        public string PackageType
        {
            get { return GetDataRowProperty("FileTypeCode"); }
        }

        public string Version
        {
            get
            {
                return GetDataRowProperty("VendorVersion");
            }
        }

        public string TorritixVersion
        {
            get
            {
                return GetDataRowProperty("TorritixVersion");
            }
        }

        public string Date
        {
            get
            {
                return GetDataRowProperty("ExternalPromoDate");
            }
        }

        public string MD5Hash
        {
            get
            {
                return GetDataRowProperty("MD5Hash");
            }
        }

        /// <summary>
        /// Writable, and read again by FullPath, so changing it moves the computed path; the setter
        /// writes straight into the wrapped row.
        /// </summary>
        public string BaseLocation
        {
            get
            {
                return GetDataRowProperty("BaseLocation");
            }
            set
            {
                SetDataRowProperty("BaseLocation",value);
            }
        }

        public string SubFileLibDir
        {
            get
            {
                return GetDataRowProperty("SubFileLibDir");
            }
            set
            {
                SetDataRowProperty("SubFileLibDir", value);
            }
        }

        /// <summary>
        /// Joins BaseLocation, SubFileLibDir and FileName with the platform's separator, leaving
        /// out the sub-directory when it is empty. With BaseLocation C:\repo, SubFileLibDir drivers
        /// and FileName a.exe on Windows the result is C:\repo\drivers\a.exe; with an empty
        /// SubFileLibDir it is C:\repo\a.exe. Separators are not trimmed, so a trailing one in
        /// BaseLocation appears doubled.
        /// </summary>
        public string FullPath
        {
            get
            {
                string strPath = GetDataRowProperty("BaseLocation");
                string strSubPath = GetDataRowProperty("SubFileLibDir");
                if (strSubPath.Length > 0)
                {
                    return strPath + System.IO.Path.DirectorySeparatorChar + strSubPath + System.IO.Path.DirectorySeparatorChar + FileName;
                }
                else
                {
                    return strPath + System.IO.Path.DirectorySeparatorChar + FileName;
                }
            }
        }
        #endregion //IComponent Members

        #region IFileAsset Members
        
        public string ReleaseID
        {
			get { return GetDataRowProperty("ReleaseID"); }
        }

        /// <summary>
        /// Builds a support download address by placing ReleaseID into a fixed query string.
        /// </summary>
        public string SupportLink
        {
            get
            {
                return "http://support.vendor.example/support/downloads/format.aspx?releaseid=" + this.ReleaseID + "&amp;c=us&amp;l=en&amp;s=gen&amp;cs";
            }
        }

        public string SubCode
        {
            get
            {
                return GetDataRowProperty("SubCode");

            }
        }
        /// <summary>
        /// Shows the LibraryName column as the display form of SubCode.
        /// </summary>
        public string SubCodeDisplay
        {
            get
            {
                return GetDataRowProperty("LibraryName");
            }
        }
        #endregion

        /// <summary>
        /// Association lists filled by the Associate methods and exposed read-only; all four are
        /// created in Init and cleared by DoInvalidate.
        /// </summary>
        private List<IOperatingSystem> m_lstOperatingSystems;
        private List<IDevice> m_lstDevices;
        private List<IPlatform> m_lstPlatforms;
        private List<IBundle> m_lstBundles;

        #region DataRowWrapper Members

        /// <summary>
        /// Empties all four association lists when the wrapper is invalidated; the wrapped row's
        /// own values are not touched here.
        /// </summary>
        protected override void DoInvalidate()
        {
            m_lstOperatingSystems.Clear();
            m_lstPlatforms.Clear();
            m_lstDevices.Clear();
            m_lstBundles.Clear();
        }

        #endregion
    }
}
