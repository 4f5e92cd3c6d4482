/*
 * Interface whose Initialize receives a FlareSDKAdapterContainer.
 */
namespace Lanralio.Adapters
{
    public interface IFlareSDKAdapter
    {
        void Initialize(FlareSDKAdapterContainer container);
    }
}
