/*
 * Contract for a service that reports, read-only, whether it has loaded.
 */
namespace SRF.Service
{
    public interface IAsyncService
    {
        bool IsLoaded { get; }
    }
}
