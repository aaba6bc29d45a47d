/*
 * Contracts for titled system information values grouped by category, each flagged private or not;
 * CreateReport returns nested dictionaries, with includePrivate defaulting to false.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public interface ISystemInfo
    {
        string Title { get; }

        object Value { get; }

        bool IsPrivate { get; }
    }

    public interface ISystemInformationService
    {
        IEnumerable<string> GetCategories();

        IList<ISystemInfo> GetInfo(string category);

        Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false);
    }
}
