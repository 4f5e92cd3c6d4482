/*
 * Contract with a single parameterless method, ListenForPlayerDisconnected, for implementers.
 */
namespace Account
{
    public interface ISingleSessionController
    {
        void ListenForPlayerDisconnected();
    }
}
