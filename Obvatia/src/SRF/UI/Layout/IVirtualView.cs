/*
 * Contract for a view that accepts an arbitrary object as its data context.
 */
namespace SRF.UI.Layout
{
    public interface IVirtualView
    {
        void SetDataContext(object data);
    }
}
