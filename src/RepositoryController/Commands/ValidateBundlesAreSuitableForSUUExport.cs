using System.Collections.Generic;
using Utilities;
using Interfaces.Applications;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class for validating whether bundles are suitable for SUU export
    /// </summary>
    internal sealed class ValidateBundlesAreSuitableForSUUExport : ICommand
    {
        private List<Bundle> m_lstBundles;
        private Dictionary<Interfaces.Applications.Objects.IBundle, Interfaces.Applications.Objects.IBundleValidation> m_dicValidationResults;

        /// <summary>
        /// Command to validate a list of bundles are suitable for SUU deployment
        /// </summary>
        /// <param name="lstBundles">list of bundles to validate for suitability</param>
        /// <param name="dicValidationResults">validation results per bundle specified</param>
        public ValidateBundlesAreSuitableForSUUExport(List<Interfaces.Applications.Objects.IBundle> lstBundles, ref Dictionary<Interfaces.Applications.Objects.IBundle, Interfaces.Applications.Objects.IBundleValidation> dicValidationResults)
        {
            // The bundles are converted into a new list of concrete Bundle objects at
            // construction.
            m_lstBundles = lstBundles.ConvertAll(TypeConverter.ArbitraryCast<Interfaces.Applications.Objects.IBundle, Bundle>());
            // A null dictionary is replaced by a new one. The dictionary in use is always written
            // back through the reference, so the caller receives the same dictionary that Execute
            // fills.
            if (dicValidationResults == null)
            {
                m_dicValidationResults = new Dictionary<Interfaces.Applications.Objects.IBundle, Interfaces.Applications.Objects.IBundleValidation>();
            }
            else
            {
                m_dicValidationResults = dicValidationResults;
            }
            dicValidationResults = m_dicValidationResults;
        }

        /// <summary>
        /// Method caller to validate a list of specified bundles are suitable for deployment
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            GetListOfDuplicateBundles();

            foreach (Bundle bundle in m_lstBundles)
            {
                // Each bundle gets its own validation object, filled by the component checks
                // before it is stored.
                Interfaces.Applications.Objects.IBundleValidation bundleValidationResult = new SUUBundleValidation();
                List<Interfaces.Applications.Objects.IComponent> lstComponents = new List<Interfaces.Applications.Objects.IComponent>(bundle.Components);
                // The bundle's components are copied and converted to concrete Component objects
                // for the validation helper.
                List<Component> lstValidationComponents = lstComponents.ConvertAll(TypeConverter.ArbitraryCast<Interfaces.Applications.Objects.IComponent, Component>());

                BundleValidationUtilities.ValidateComponentsAgainstBundle(lstValidationComponents, bundle, ref bundleValidationResult);

                // add validation results for bundle
                if (!m_dicValidationResults.ContainsKey(bundle))
                {
                    // A bundle already in the dictionary keeps its earlier result, whether it came
                    // from a dictionary the caller supplied or from a repeat in the list; the
                    // result computed in this pass is dropped.
                    if (bundle.Platforms.Count == 0)
                    {
                        // A bundle with no platforms is flagged with an empty component list,
                        // since the issue belongs to the bundle rather than to any component.
                        bundleValidationResult.ValidationResults.Add(eValidationState.ISSUE_SUU_BUNDLE_REFERENCES_NO_PLATFORMS, new List<Interfaces.Applications.Objects.IComponent>());
                    }
                    m_dicValidationResults.Add(bundle, bundleValidationResult);
                }
            }

            return new CommandStatus(eStatus.SUCCESS);
        }

        /// <summary>
        /// Method caller to get a list of bundles that share a platform with another bundle
        /// </summary>
        /// <returns>list of bundles that have duplicate platforms</returns>
        private List<Bundle> GetListOfDuplicateBundles()
        {
            // Groups bundles by platform; every bundle on a platform held by more than one bundle
            // goes into the result. A bundle is added once per shared platform: if A and B both
            // hold P1 and P2, the result is A, B, A, B.
            List<Bundle> lstDuplicateBundles = new List<Bundle>();
            Dictionary<Platform, List<Bundle>> dicPlatformsToBundles = new Dictionary<Platform, List<Bundle>>();
            foreach (Bundle bundle in m_lstBundles)
            {
                foreach (Platform platform in bundle.Platforms)
                {
                    List<Bundle> lstBundles = null;
                    // Grouping depends on Platform equality and hashing to match the same platform
                    // across bundles.
                    if (!dicPlatformsToBundles.TryGetValue(platform, out lstBundles))
                    {
                        lstBundles = new List<Bundle>();
                        dicPlatformsToBundles.Add(platform, lstBundles);
                    }
                    dicPlatformsToBundles[platform].Add(bundle);
                }
            }

            foreach (KeyValuePair<Platform, List<Bundle>> entry in dicPlatformsToBundles)
            {
                if (entry.Value.Count > 1)
                {
                    lstDuplicateBundles.AddRange(entry.Value);
                }
            }

            return lstDuplicateBundles;
        }
    }
}
