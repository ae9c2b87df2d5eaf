/*
 * Extends bundle validation with one more failing state, ExternalFilesExistInSUU, checked before
 * the base rules; the duplicate-version check is inherited unchanged.
 */
using Utilities.PDK;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
namespace RepositoryController.Objects
{
    internal class SUUBundleValidation : BundleValidation
    {
        public override bool BundleIsValid
        {
          get
                {
                    if (ValidationResults.ContainsKey(eValidationState.ExternalFilesExistInSUU))
                    {
                        return false;
                    }
                    return base.BundleIsValid;
                }
        }
    }
}
