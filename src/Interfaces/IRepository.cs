/*
 * Describes the contract for a repository. It holds read-only collections of bundles, inventory
 * collectors, components, platforms, devices and operating systems, and exposes descriptive
 * fields, some of them settable.
 */
using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A repository (catalog) of components, bundles and what they apply to.
    /// </summary>
    public interface IRepository
    {
        ICollection<IBundle> Bundles { get; }

        ICollection<IInventoryComponent> InventoryCollectorEntries { get; }

        ICollection<IComponent> Components { get; }

        ICollection<IPlatform> Platforms { get; }

        ICollection<IDevice> Devices { get; }

        ICollection<IOperatingSystem> OperatingSystems { get; }

        string Name { get; set; }

        string BaseLocation { get; set; }

        string DateTime { get; }

        string ID { get; }

        string Location { get; set; }

        string Description { get; set; }
    }
}
