/*
 * Four click modes, from Disabled (0) through ClickOnButton (3).
 */
namespace Fungus
{
    public enum ClickMode
    {
        Disabled,
        ClickAnywhere,
        ClickOnDialog,
        ClickOnButton
    }
}
