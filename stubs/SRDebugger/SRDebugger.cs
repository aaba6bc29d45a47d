// Stand-in for the SRDebugger types that its service interfaces name; no member of them is called.
namespace SRDebugger
{
    public class BugReport { }
}

namespace SRDebugger.Services
{
    public class ConsoleEntry { }
}

namespace SRDebugger.Internal
{
    public class OptionDefinition { }
}

namespace CircularBuffer
{
    public class CircularBuffer<T> { }
}
