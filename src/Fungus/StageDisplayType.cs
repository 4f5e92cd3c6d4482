/*
 * Seven stage actions, including swap and two portrait-dimming options.
 */
namespace Fungus
{
    public enum StageDisplayType
    {
        None,
        Show,
        Hide,
        Swap,
        MoveToFront,
        UndimAllPortraits,
        DimNonSpeakingPortraits
    }
}
