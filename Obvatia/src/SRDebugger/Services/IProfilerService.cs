/*
 * Frame timing record split into update, render and other parts, and a contract exposing average,
 * last and buffered frames.
 */
namespace SRDebugger.Services
{
    public struct ProfilerFrame
    {
        public double FrameTime;
        public double UpdateTime;
        public double RenderTime;
        public double OtherTime;
    }

    public interface IProfilerService
    {
        float AverageFrameTime { get; }

        float LastFrameTime { get; }

        CircularBuffer.CircularBuffer<ProfilerFrame> FrameBuffer { get; }
    }
}
