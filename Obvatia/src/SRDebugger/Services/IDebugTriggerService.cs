/*
 * Contract for a trigger that can be toggled and placed at a corner.
 */
namespace SRDebugger.Services
{
    public interface IDebugTriggerService
    {
        bool IsEnabled { get; set; }

        PinAlignment Position { get; set; }
    }
}
