/*
 * Contract for a keypad PIN prompt whose outcome arrives through a validity callback.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public delegate void PinEntryCompleteCallback(bool validPinEntered);

    public interface IPinEntryService
    {
        bool IsShowingKeypad { get; }

        /// <summary>
        /// The blockInput and allowCancel parameters both default to true.
        /// </summary>
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback,
            bool blockInput = true, bool allowCancel = true);
    }
}
