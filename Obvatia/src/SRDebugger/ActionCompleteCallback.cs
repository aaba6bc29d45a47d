/*
 * Callback type that receives a single flag telling whether an action succeeded.
 */
namespace SRDebugger
{
    public delegate void ActionCompleteCallback(bool success);
}
