/*
 * Interface for getting and setting standard text, plus a description and string ID.
 */
namespace Fungus
{
    public interface ILocalizable
    {
        string GetStandardText();

        void SetStandardText(string standardText);

        string GetDescription();

        string GetStringId();
    }
}
