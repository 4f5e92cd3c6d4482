/*
 * Five display actions, with None as the default zero value.
 */
namespace Fungus
{
    public enum DisplayType
    {
        None,
        Show,
        Hide,
        Replace,
        MoveToFront
    }
}
