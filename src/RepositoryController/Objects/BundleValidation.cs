/*
 * Holds the outcome of validating a bundle as a map from each validation state found to the
 * components flagged with it, and answers two yes/no questions by checking only which states are
 * present as keys.
 */
using System.Collections.Generic;
using Utilities.PDK;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
namespace RepositoryController.Objects
{
    internal class BundleValidation : IBundleValidation
    {
        /// <summary>
        /// Keys are the states that were hit and the lists name the components involved; only key
        /// presence is read below, so a state with an empty list still counts.
        /// </summary>
        private Dictionary<eValidationState, List<IComponent>> m_validationResults
            = new Dictionary<eValidationState, List<IComponent>>();

        public Dictionary<eValidationState, List<IComponent>> ValidationResults
        {
            get { return m_validationResults; }
            set
            {
                m_validationResults = value;
            }

        }

        public virtual bool BundleIsValid
        {
            get
            {
                //Fails with bad/external/ambiguous
                if ((ValidationResults.ContainsKey(eValidationState.BadAssociations)
                    || ValidationResults.ContainsKey(eValidationState.AmbiguousUpdateType)
                    || ValidationResults.ContainsKey(eValidationState.ExternalFilesExist)))
                {
                    return false;
                }
                return true;
            }
        }

        public bool BundleHasDuplicateVersions
        {
            get
            {
                if(ValidationResults.ContainsKey(eValidationState.DuplicateVersionExists))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
