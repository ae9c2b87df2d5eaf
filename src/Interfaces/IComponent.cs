/*
 * Describes the contract for a repository component: the bundles, operating systems, devices and
 * platforms it is linked to, plus read-only package fields. Only BaseLocation and SubFileLibDir
 * can be set.
 */
using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// An update package (driver, firmware, ...) of a repository.
    /// </summary>
    public interface IComponent
    {
        /// <summary>
        /// Bundles can be associated and disassociated. Operating systems, devices and platforms
        /// can only be associated.
        /// </summary>
        ICollection<IBundle> Bundles { get; }

        bool DisassociateBundle(IBundle bundleToRemove);

        bool AssociateBundle(IBundle bundleObject);

        ICollection<IOperatingSystem> OperatingSystems { get; }

        bool AssociateOperatingSystem(IOperatingSystem osObject);

        ICollection<IDevice> Devices { get; }

        bool AssociateDevice(IDevice deviceObject);

        ICollection<IPlatform> Platforms { get; }

        bool AssociatePlatform(IPlatform platformObject);

        string FileTypeCode { get; }

        string ShortName { get; }

        string FileName { get; }

        string Description { get; }

        string Urgency { get; }

        string UpdateType { get; }

        string UpdateTypeCode { get; }

        string Category { get; }

        string CategoryDescription { get; }

        string PackageType { get; }

        string Version { get; }

        string TorritixVersion { get; }

        string Date { get; }

        string MD5Hash { get; }

        /// <summary>
        /// BaseLocation and SubFileLibDir are settable, while FullPath is read-only.
        /// </summary>
        string BaseLocation { get; set; }

        string SubFileLibDir { get; set; }

        /// <summary>
        /// FullPath and ReleaseID match the members of IFileAsset, but this interface does not
        /// derive from it.
        /// </summary>
        string FullPath { get; }

        string ReleaseID { get; }
    }
}
