/*
 * Describes the contract for a bundle: the components, systems and operating systems it is tied
 * to, plus descriptive fields. Members come in single and collection forms for adding and
 * removing, with the collections exposed read-only.
 */
using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A bundle of components for a system and an OS type.
    /// </summary>
    public interface IBundle
    {
        /// <summary>
        /// The single add and remove members return a bool. The collection forms return nothing.
        /// </summary>
        bool AddComponent(IComponent componentToAdd);

        bool RemoveComponent(IComponent componentToRemove);

        bool AddPlatform(IPlatform platformToAdd);

        bool RemovePlatform(IPlatform platformToRemove);

        void AddPlatforms(ICollection<IPlatform> platformsToAdd);

        void RemovePlatforms(ICollection<IPlatform> platformsToRemove);

        bool AddOperatingSystem(IOperatingSystem operatingSystemToAdd);

        void AddOperatingSystems(ICollection<IOperatingSystem> operatingSystemsToAdd);

        bool RemoveOperatingSystem(IOperatingSystem operatingSystemToRemove);

        void RemoveOperatingSystems(ICollection<IOperatingSystem> operatingSystemsToRemove);

        ICollection<IOperatingSystem> OperatingSystems { get; }

        ICollection<IPlatform> Platforms { get; }

        ICollection<IComponent> Components { get; }

        string Name { get; set; }

        string ID { get; set; }

        string Description { get; set; }

        /// <summary>
        /// Date and OSType have no setter, unlike Name, ID, Description, Version and Path.
        /// </summary>
        string Date { get; }

        string Version { get; set; }

        string OSType { get; }

        string Path { get; set; }
    }
}
