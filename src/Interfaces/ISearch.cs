using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A named set of search criteria.
    /// </summary>
    public interface ISearch
    {
        string Name { get; set; }

        Dictionary<eSearchCriteria, string> Criteria { get; set; }
    }
}
