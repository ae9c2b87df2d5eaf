using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A device that a component applies to.
    /// </summary>
    public interface IDevice
    {
        string Name { get; }

        List<string> PCIInfo { get; }

        string ID { get; }
    }
}
