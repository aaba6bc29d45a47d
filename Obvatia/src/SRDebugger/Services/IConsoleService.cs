/*
 * Contract for a log console with per-severity counts, two entry lists and clearing.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    /// <summary>
    /// Handlers are passed the console itself as an IConsoleService.
    /// </summary>
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);

    public interface IConsoleService
    {
        event ConsoleUpdatedEventHandler Updated;

        int ErrorCount { get; }

        int WarningCount { get; }

        int InfoCount { get; }

        IList<ConsoleEntry> Entries { get; }

        IList<ConsoleEntry> AllEntries { get; }

        void Clear();
    }
}
