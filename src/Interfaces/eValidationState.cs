/*
 * Lists the states that a bundle validation can report. IBundleValidation uses these as keys of
 * ValidationResults, each mapping to the components found in that state.
 */
namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// The findings of a bundle validation.
    /// </summary>
    public enum eValidationState
    {
        Unsupported,
        UnMatchedSystems,
        UnMatchedOS,
        OlderVersion,
        OlderVersionInBundle,
        Invalid,
        ValidBIOSVersionButMissingBIOS,
        NotValidated,
        BadAssociations,
        AmbiguousUpdateType,
        ExternalFilesExist,
        ExternalFilesExistInSUU,
        DuplicateVersionExists,
        ISSUE_SUU_BUNDLE_REFERENCES_NO_PLATFORMS
    }
}
