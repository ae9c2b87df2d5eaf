using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// The report of a bundle validation: the components found in each state.
    /// </summary>
    public interface IBundleValidation
    {
        Dictionary<eValidationState, List<IComponent>> ValidationResults { get; set; }

        bool BundleIsValid { get; }

        bool BundleHasDuplicateVersions { get; }
    }
}
