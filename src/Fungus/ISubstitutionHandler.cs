using System.Text;

namespace Fungus
{
    /// <summary>
    /// Defines a class which has a StringSubstitutions method.
    /// </summary>
    public interface IStringSubstituter
    {
        /// <summary>
        /// One shared builder is reused across substitution calls.
        /// </summary>
        StringBuilder _StringBuilder { get; }

        void CacheSubstitutionHandlers();

        string SubstituteStrings(string input);

        /// <summary>
        /// Substitutes in place on the given builder rather than returning a new string.
        /// </summary>
        bool SubstituteStrings(StringBuilder input);
    }

    /// <summary>
    /// Interface for plugins with public variables that can be substituted.
    /// </summary>
    public interface ISubstitutionHandler
    {
        /// <summary>
        /// Handlers edit the builder in place.
        /// </summary>
        bool SubstituteStrings(StringBuilder input);
    }

}
