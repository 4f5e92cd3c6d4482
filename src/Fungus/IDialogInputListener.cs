/*
 * Interface with one parameterless method, OnNextLineEvent, for implementers.
 */
namespace Fungus
{
    public interface IDialogInputListener
    {
        void OnNextLineEvent();
    }
}
