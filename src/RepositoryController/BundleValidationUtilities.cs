/*
 * Checks a list of components against a target bundle, and picks the newest version of each
 * component or bundle from their backing data rows. ValidateComponentsAgainstBundle runs four
 * independent checks: file type against the bundle's OS type, platform overlap, operating-system
 * overlap, and superseded versions. It records each non-empty list of failing components in the
 * report under its own eValidationState key. The version check goes through
 * SelectLatestComponentVersions, which groups DataRows with PDKVersioningUtilities and keeps the
 * first row of each group. RemoveAllOldVersions then uses the OlderVersion entry of a filled
 * report to strip those components from a bundle.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;
using System.Data;
using Utilities;

namespace RepositoryController
{
    internal static class BundleValidationUtilities
    {
        /// <summary>
        /// Fills result in place. Because it is passed by ref, a null argument is replaced by a new
        /// BundleValidation that the caller then sees. A check that finds nothing adds no key, so a
        /// missing state in ValidationResults means that check passed. The same component can
        /// appear under several states.
        /// </summary>
        public static void ValidateComponentsAgainstBundle(
           List<Component> lstComponents,
           Bundle bundle,
           ref IBundleValidation result)
        {
            if (result == null)
            {
                result = new BundleValidation();
            }

            List<IComponent> lstInvalidType = CheckComponentTypes(lstComponents, bundle);
            if (lstInvalidType.Count > 0)
            {
                result.ValidationResults.Add(eValidationState.Unsupported, lstInvalidType);
            }

            List<IComponent> lstInvalidPlatforms = CheckPlatforms(lstComponents, bundle);
            if (lstInvalidPlatforms.Count > 0)
            {
                result.ValidationResults.Add(eValidationState.UnMatchedSystems, lstInvalidPlatforms);
            }

            List<IComponent> lstInvalidOSes = CheckOSes(lstComponents, bundle);
            if (lstInvalidOSes.Count > 0)
            {
                result.ValidationResults.Add(eValidationState.UnMatchedOS, lstInvalidOSes);
            }

            // This check looks only at the input list, not the bundle: a component is flagged only
            // because a newer version of it is in the same list.
            List<IComponent> lstWarnings = GenerateVersionWarnings(lstComponents);
            if (lstWarnings.Count > 0)
            {
                result.ValidationResults.Add(eValidationState.OlderVersion, lstWarnings);
            }
        }

        /// <summary>
        /// Flags a component only when its FileTypeCode is one of the two enterprise codes and the
        /// bundle's OSType is not the matching bundle kind. Any other file type code passes
        /// unchecked. Example: an EnterpriseLinux component in a bundle whose OSType is
        /// WindowsBundle is flagged, while a component with a third code is never flagged, whatever
        /// the bundle.
        /// </summary>
        private static List<IComponent> CheckComponentTypes(
            List<Component> lstComponents,
            Bundle bundle)
        {
            List<IComponent> lstInvalid = new List<IComponent>();
            string strBundleOSType = bundle.OSType;
            foreach (Component component in lstComponents)
            {
                string strOSType = component.FileTypeCode;
                if (strOSType.Equals(PDKComponents.EnterpriseWindows))
                {
                    if (!strBundleOSType.Equals(PDKBundles.WindowsBundle))
                    {
                        lstInvalid.Add(component);
                    }
                }
                else if (strOSType.Equals(PDKComponents.EnterpriseLinux))
                {
                    if (!strBundleOSType.Equals(PDKBundles.LinuxBundle))
                    {
                        lstInvalid.Add(component);
                    }
                }
            }

            return lstInvalid;
        }

        private static List<IComponent> CheckPlatforms(
            List<Component> lstComponents,
            Bundle bundle)
        {
            List<IComponent> lstInvalid = new List<IComponent>();

            ICollection<IPlatform> lstParentPlatforms = bundle.Platforms;
            // A bundle with no platforms imposes no restriction, so every component passes.
            if (lstParentPlatforms.Count == 0)
            {
                return lstInvalid;
            }

            foreach (Component comp in lstComponents)
            {
                ICollection<IPlatform> lstChildPlatforms = comp.Platforms;
                // Components that list no platforms are treated as fitting any bundle and are
                // skipped.
                if (lstChildPlatforms.Count != 0)
                {
                    if (!HasMatchingSystems(lstParentPlatforms, lstChildPlatforms))
                    {
                        lstInvalid.Add(comp);
                    }
                }
            }

            return lstInvalid;
        }

        /// <summary>
        /// Returns true as soon as any one child platform is in the parent collection, so a single
        /// overlap is enough; membership follows the parent collection's Contains. Example: parent
        /// {A, B} and child {C, B} give false for C, then true at B. An empty child collection
        /// gives false.
        /// </summary>
        private static bool HasMatchingSystems(
            ICollection<IPlatform> lstParentPlatforms,
            ICollection<IPlatform> lstChildPlatforms)
        {
            foreach (IPlatform childPlatform in lstChildPlatforms)
            {
                if (lstParentPlatforms.Contains(childPlatform))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same shape as CheckPlatforms: an empty OS list on either the bundle or a component means
        /// no restriction, and a component fails only when HasMatchingOS finds no overlap.
        /// </summary>
        private static List<IComponent> CheckOSes(
            List<Component> lstComponents,
            Bundle bundle)
        {
            List<IComponent> lstInvalid = new List<IComponent>();

            ICollection<IOperatingSystem> lstParentOSes = bundle.OperatingSystems;
            if (lstParentOSes.Count == 0)
            {
                return lstInvalid;
            }

            foreach (Component comp in lstComponents)
            {
                ICollection<IOperatingSystem> lstChildOSes = comp.OperatingSystems;
                if (lstChildOSes.Count != 0)
                {
                    if (!HasMatchingOS(lstParentOSes, lstChildOSes))
                    {
                        lstInvalid.Add(comp);
                    }
                }
            }

            return lstInvalid;
        }

        /// <summary>
        /// Matches if any parent OS accepts the child set under three rules tried in order. A WIN
        /// parent matches any child whose vendor is Microsoft; a LIN parent matches any child with
        /// the parent's vendor; otherwise a child with the same OSCode matches. Because the rules
        /// form an else-if chain, a WIN parent with no Microsoft child still matches a child whose
        /// code is WIN.
        /// </summary>
        private static bool HasMatchingOS(
            ICollection<IOperatingSystem> parentOses,
            ICollection<IOperatingSystem> childOSes)
        {
            // Maps each child OSCode to its vendor. When two child OSes share a code, only the
            // first vendor is kept, so a later vendor for that code cannot satisfy the vendor
            // rules.
            Dictionary<string, string> childOSesHash = new Dictionary<string, string>();
            foreach (IOperatingSystem os in childOSes)
            {
                String strOSCode = os.OSCode;
                String strVendor = os.Vendor;

                if (!childOSesHash.ContainsKey(strOSCode))
                {
                    childOSesHash.Add(
                        strOSCode,
                        strVendor);
                }
            }

            // Example: a LIN parent with vendor V and a child of code X with vendor V returns true
            // through the vendor rule, even though the codes differ.
            foreach (IOperatingSystem parentOS in parentOses)
            {
                String strParentOSCode = parentOS.OSCode;
                String strParentVendor = parentOS.Vendor;

                if (strParentOSCode.Equals("WIN") &&
                  childOSesHash.ContainsValue("Microsoft"))
                {
                    return true;
                }
                else if (strParentOSCode.Equals("LIN") &&
                  childOSesHash.ContainsValue(strParentVendor))
                {
                    return true;
                }
                else if (childOSesHash.ContainsKey(strParentOSCode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Flags components that are not the latest of their version group. When the latest list
        /// has as many entries as the input, every input is taken to be latest and the loop is
        /// skipped. Example: two versions of X plus one Y give two latest entries against three
        /// inputs, so the older X is returned. A null input leaves lstLatestVersions null and
        /// returns an empty list.
        /// </summary>
        public static List<IComponent> GenerateVersionWarnings(List<Component> lstComponents)
        {
            List<IComponent> lstWarnings = new List<IComponent>();
            List<IComponent> lstLatestVersions = null;
            BundleValidationUtilities.SelectLatestComponentVersions(
                lstComponents,
                ref lstLatestVersions);

            if (lstLatestVersions != null &&
               lstLatestVersions.Count != lstComponents.Count)
            {
                foreach (Component component in lstComponents)
                {
                    if (!lstLatestVersions.Contains(component))
                    {
                        lstWarnings.Add(component);
                    }
                }
            }

            return lstWarnings;
        }

        /// <summary>
        /// Appends to lstComponentResults, creating it if null, and returns that same list. Entries
        /// already present are kept and not added twice. A null input returns the ref list
        /// untouched, which may itself be null.
        /// </summary>
        public static List<IComponent> SelectLatestComponentVersions(
            List<Component> lstComponents,
            ref List<IComponent> lstComponentResults)
        {
            if (lstComponents != null)
            {
                if (lstComponentResults == null)
                {
                    lstComponentResults = new List<IComponent>();
                }

                //Save Components in a dictionary based on their datarow
                Dictionary<DataRow, Component> dicComponents = new Dictionary<DataRow, Component>();
                List<DataRow> lstDataRows = new List<DataRow>();
                foreach (Component component in lstComponents)
                {
                    // The component itself goes into the DataRow list, while the lookup key is
                    // GetDataRow(). The rows the versioning helper hands back must be among those
                    // keys, or the dictionary indexer in the selection loop throws
                    // KeyNotFoundException.
                    lstDataRows.Add(component);
                    // When two components share a data row, only the first one is kept and
                    // returned for that row.
                    if (!dicComponents.ContainsKey(component.GetDataRow()))
                    {
                        dicComponents.Add(component.GetDataRow(), component);
                    }
                }

                //Sort components into  (ComponentIdentifier, ListOfVersions)  dictionary
                Dictionary<string, List<DataRow>> dicVersions =
                  PDKVersioningUtilities.CreateVersionDictionaryFromDataRows(lstDataRows.ToArray());

                //Select latest version of each component and put it into our list
                foreach (KeyValuePair<string, List<DataRow>> de in dicVersions)
                {
                    List<DataRow> lstDataRowsForComponent = de.Value;
                    if (lstDataRowsForComponent != null &&
                       lstDataRowsForComponent.Count > 0)
                    {
                        // The first row of each group is taken as the latest, so the order the
                        // versioning helper gives each list decides which component is selected.
                        IComponent latestComponent = dicComponents[
                          lstDataRowsForComponent[0]];
                        if (!lstComponentResults.Contains(latestComponent))
                        {
                            lstComponentResults.Add(latestComponent);
                        }
                    }
                }
            }

            return lstComponentResults;
        }


        /// <summary>
        /// Bundle counterpart of SelectLatestComponentVersions. It converts the interfaces to
        /// Bundle, groups their rows with CreateBundleDictionary, and appends the first-row bundle
        /// of each group to lstBundleResults without duplicates.
        /// </summary>
        public static List<IBundle> SelectLatestBundleVersions(
            List<IBundle> lstBundles,
            ref List<IBundle> lstBundleResults)
        {
            if (lstBundles != null)
            {
                List<Bundle> lstConvertedBundles = lstBundles.ConvertAll(
                    TypeConverter.ArbitraryCast<IBundle, Bundle>());

                //Save Bundles in a dictionary based on their datarow
                Dictionary<DataRow, Bundle> dicBundles = new Dictionary<DataRow, Bundle>();
                List<DataRow> lstDataRows = new List<DataRow>();
                foreach (Bundle bundle in lstConvertedBundles)
                {
                    lstDataRows.Add(bundle);
                    if (!dicBundles.ContainsKey(bundle.GetDataRow()))
                    {
                        dicBundles.Add(bundle.GetDataRow(), bundle);
                    }
                }

                //Sort bundles into  (Identifier, ListOfVersions)  dictionary
                Dictionary<string, List<DataRow>> dicVersions =
                  PDKVersioningUtilities.CreateBundleDictionary(
                    lstDataRows.ToArray());

                //Select latest version of each bundle and put it into our list
                foreach (KeyValuePair<string, List<DataRow>> de in dicVersions)
                {
                    List<DataRow> lstDataRowsForBundle = de.Value;
                    if (lstDataRows != null &&
                       lstDataRowsForBundle.Count > 0)
                    {
                        IBundle latestBundle = dicBundles[
                          lstDataRowsForBundle[0]];
                        if (!lstBundleResults.Contains(latestBundle))
                        {
                            lstBundleResults.Add(latestBundle);
                        }
                    }
                }

                return lstBundleResults;
            }

            return lstBundleResults;
        }


        /// <summary>
        /// Removes from the bundle each component listed under OlderVersion in a report such as the
        /// one ValidateComponentsAgainstBundle fills. A report without that key leaves the bundle
        /// unchanged.
        /// </summary>
        public static void RemoveAllOldVersions(
            Bundle bundle,
            IBundleValidation report)
        {
            if (report.ValidationResults.ContainsKey(eValidationState.OlderVersion))
            {
                List<IComponent> lstComponents =
                    report.ValidationResults[eValidationState.OlderVersion];
                foreach (IComponent component in lstComponents)
                {
                    bundle.RemoveComponent(component);
                }
            }
        }
    }
}
