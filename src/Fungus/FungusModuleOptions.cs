/*
 * Three module options, with UseGlobalVariables as the zero value.
 */
namespace Fungus
{
    public enum FungusModuleOptions
    {
        UseGlobalVariables,
        UseFungusVariable,
        NoFungusModule
    }
}
