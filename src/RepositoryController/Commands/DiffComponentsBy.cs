/*
 * Compares two lists of components and reports the differences in three ways: by file name (added
 * and removed), by MD5 hash for files present in both lists, and by supersede relationships
 * between versions. The abstract base holds both lists and runs the comparison through Execute.
 * Execute turns any exception into an Error status, so callers get a status rather than a throw.
 * Each subclass creates its result collection in its constructor and hands that same instance back
 * through a ref parameter. The caller can therefore read the results as soon as Execute returns.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DownloadManager;
using RepositoryController.Objects;
using DriverInstallPack;
using Shell32;
using Interfaces.Applications.Objects;
using TorritixSecurityManager;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    /// <summary>
    /// The base list is Components and the list it is measured against is CompareTo; subclasses
    /// implement DoExecute and read both through these properties.
    /// </summary>
    internal abstract class DiffComponentsBy : Interfaces.Applications.ICommand
    {
        public List<IComponent> Components { get; private set; }
        public List<IComponent> CompareTo { get; private set; }

        /// <summary>
        /// Both lists are stored as given, without copying, so later changes by the caller are seen
        /// when Execute runs.
        /// </summary>
        protected DiffComponentsBy(List<IComponent> lstComponents, List<IComponent> lstCompareTo)
        {
            Components = lstComponents;
            CompareTo = lstCompareTo;
        }

        public IStatus Execute()
        {
            IStatus results = new CommandStatus(eStatus.Success);

            try
            {
                // When either list is null, no comparison runs and the initial Success status is
                // returned unchanged, leaving the output collections empty.
                if (Components != null && CompareTo != null)
                {
                    results = DoExecute();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; for example, a duplicate file name in the
                // lookup table ends up here as an Error status.
                results = new CommandStatus(eStatus.Error, ex.Message);
            }

            return results;
        }

        protected abstract IStatus DoExecute();

        /// <summary>
        /// Keys are compared with the default case-sensitive string comparison. Dictionary.Add
        /// throws on a repeated key, so two components sharing a FileName in one list make the
        /// whole comparison fail.
        /// </summary>
        public static Dictionary<string, IComponent> CreateFileNameToComponentLookupTable(List<IComponent> lstComponents)
        {
            var lookupTable = new Dictionary<string, IComponent>();
            foreach (var component in lstComponents)
            {
                lookupTable.Add(component.FileName, component);
            }

            return lookupTable;
        }
    }

    /// <summary>
    /// Matching is by FileName only; version and hash are ignored. For example, Components {a, b}
    /// against CompareTo {b, c} gives Added {c} and Removed {a}.
    /// </summary>
    internal sealed class DiffComponentsByAddedAndRemoved : DiffComponentsBy
    {
        List<IComponent> m_Added;
        List<IComponent> m_Removed;

        /// <summary>
        /// The ref parameters are overwritten with fresh lists. Any list the caller passed in is
        /// discarded, not appended to.
        /// </summary>
        public DiffComponentsByAddedAndRemoved(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstAdded, ref List<IComponent> lstRemoved)
            : base(lstComponents, lstCompareTo)
        {
            m_Added = new List<IComponent>();
            lstAdded = m_Added;
            m_Removed = new List<IComponent>();
            lstRemoved = m_Removed;
        }

        protected override IStatus DoExecute()
        {
            // Added holds the entries of CompareTo that are absent from Components. Swapping the
            // arguments on the next line gives Removed, the entries of Components absent from
            // CompareTo.
            FindComponentsInSecondListButNotInFirst(Components, CompareTo, ref m_Added);
            FindComponentsInSecondListButNotInFirst(CompareTo, Components, ref m_Removed);
            IStatus status = new CommandStatus(eStatus.Success);

            return status;
        }

        /// <summary>
        /// Builds a file-name lookup of the first list so each entry of the second list is checked
        /// in one lookup. Order in lstOutput follows lstSecond.
        /// </summary>
        private void FindComponentsInSecondListButNotInFirst(List<IComponent> lstFirst, List<IComponent> lstSecond, ref List<IComponent> lstOutput)
        {
            var componentLookup = CreateFileNameToComponentLookupTable(lstFirst);            
            foreach (var entry in lstSecond)
            {
                if (!componentLookup.ContainsKey(entry.FileName))
                {
                    lstOutput.Add(entry);
                }
            }
        }
    }

    /// <summary>
    /// Only files whose name appears in both lists are checked. The CompareTo entry is reported
    /// when its MD5 differs from the Components entry with the same name.
    /// </summary>
    internal sealed class DiffComponentsByHashCode : DiffComponentsBy
    {
        public List<IComponent> Output { get; private set; }

        public DiffComponentsByHashCode(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstOutput)
            : base(lstComponents, lstCompareTo)
        {
            Output = new List<IComponent>();
            lstOutput = Output;
        }

        protected override IStatus DoExecute()
        {
            IStatus results = new CommandStatus(eStatus.Success);
            var lookupTable = CreateFileNameToComponentLookupTable(Components);


            // Entries in CompareTo with no matching file name in Components are skipped here; they
            // are the Added set of the file-name diff.
            foreach (var entry in CompareTo)
            {
                if (lookupTable.ContainsKey(entry.FileName))
                {
                    var baseEntry = lookupTable[entry.FileName];
                    var baseEntryHashcode = baseEntry.MD5Hash;
                    var entryHashcode = entry.MD5Hash;
                    // The hashes are lower-cased before comparing, so "ABC1" and "abc1" count as
                    // equal and are not reported.
                    if (!baseEntryHashcode.ToLower().Equals(entryHashcode.ToLower()))
                    {
                        Output.Add(entry);
                    }
                }
            }

            return results;
        }
    }

    /// <summary>
    /// Output maps a CompareTo component to the Components entries whose data rows it supersedes,
    /// keyed by component reference.
    /// </summary>
    internal sealed class DiffComponentsByVersion : DiffComponentsBy
    {
        public Dictionary<IComponent, List<IComponent>> Output { get; private set; }

        public DiffComponentsByVersion(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref Dictionary<IComponent, List<IComponent>> dicOutput)
            : base(lstComponents, lstCompareTo)
        {
            Output = new Dictionary<IComponent, List<IComponent>>();
            dicOutput = Output;
        }

        protected override IStatus DoExecute()
         {
            // Only entries that are Component instances contribute data rows. Rows from both lists
            // are combined so the supersede dictionary can relate a newer row in one list to an
            // older row in the other.
            var dataRowList = ExtractDataRowsFromComponentList(Components);
            var combinedDataRowList = new List<DataRow>(dataRowList);
            var compareToDataRowList = ExtractDataRowsFromComponentList(CompareTo);
            combinedDataRowList.AddRange(compareToDataRowList);
            var supersedesDictionary = PDKVersioningUtilities.CreateSupersedeDictionary(combinedDataRowList);

            // create data row to component mappings
            var primaryKeyToComponentLookupTable = CreateDataRowToComponentLookupTable(Components);
            // Both lookups are keyed by the DataRow instance itself. That matches the rows
            // collected above, because each row is obtained from GetDataRow on the same component.
            var compareToPrimaryKeyToComponentLookupTable = CreateDataRowToComponentLookupTable(CompareTo);

            foreach (var dataRow in compareToDataRowList)
            {
                // A CompareTo row that is also a key in the Components lookup is the same entry in
                // both lists, so it cannot supersede anything there.
                if (!primaryKeyToComponentLookupTable.ContainsKey(dataRow))
                {
                    var compareToComponent = compareToPrimaryKeyToComponentLookupTable[dataRow];

                    // if components doesn't contain the current dataRow, find 
                    // all the datarows that it supersedes.
                    //
                    // if found, collect components that correspond with any of the
                    // superseded data rows in the output list.

                    var supersedesList = supersedesDictionary[dataRow];
                    // Only superseded rows that belong to Components produce output; superseded
                    // rows from CompareTo itself are ignored.
                    foreach (var supersedesDataRow in supersedesList)
                    {
                        if (primaryKeyToComponentLookupTable.ContainsKey(supersedesDataRow))
                        {
                            var componentToAdd = primaryKeyToComponentLookupTable[supersedesDataRow];
                            // Skips the CompareTo component when Components already holds one with
                            // the same FileName and Version. This keeps equal versions that arrive
                            // as separate rows out of the result.
                            if (!InComponents(compareToComponent))
                            {
                                AddToOutput(compareToComponent, componentToAdd);
                            }
                        }
                    }
                }
            }
            IStatus results = new CommandStatus(eStatus.Success);
            return results;
        }

        /// <summary>
        /// Adds the key on first use with an empty list, so a CompareTo component that supersedes
        /// three Components entries ends up with a three-item list.
        /// </summary>
        private void AddToOutput(IComponent key, IComponent value)
        {
            List<IComponent> lst = null;
            if (!Output.TryGetValue(key, out lst))
            {
                lst = new List<IComponent>();
                Output.Add(key, lst);
            }
            if (lst != null)
            {
                lst.Add(value);
            }
        }

        /// <summary>
        /// Entries that are not Component instances are silently dropped and take no part in the
        /// version comparison.
        /// </summary>
        private List<DataRow> ExtractDataRowsFromComponentList(List<IComponent> lstComponents)
        {
            var lstDataRows = new List<DataRow>();
            foreach (var entry in lstComponents)
            {
                var castedComponent = (entry as Component);
                if (castedComponent != null)
                {
                    lstDataRows.Add(castedComponent.GetDataRow());
                }
            }

            return lstDataRows;
        }

        /// <summary>
        /// Linear scan of Components that matches on both FileName and Version with ==. It stops at
        /// the first match.
        /// </summary>
        private bool InComponents(IComponent compareToEntry)
        {
            bool results = false;
            foreach (var entry in Components)
            {
                if (entry.FileName == compareToEntry.FileName &&
                    entry.Version == compareToEntry.Version)
                {
                    results = true;
                    break;
                }
            }

            return results;
        }

        /// <summary>
        /// Dictionary.Add throws if two components return the same DataRow instance; Execute turns
        /// that into an Error status.
        /// </summary>
        private Dictionary<DataRow, IComponent> CreateDataRowToComponentLookupTable(List<IComponent> lstComponents)
        {
            var lookupTable = new Dictionary<DataRow, IComponent>();
            foreach (var entry in lstComponents)
            {
                var castedComponent = (entry as Component);
                if (castedComponent != null)
                {
                    lookupTable.Add(castedComponent.GetDataRow(), entry);
                }
            }

            return lookupTable;
        }
    }
}
