namespace AppSceneManagement
{
    /// <summary>
    /// Contract for items exposing a single parameterless Run method.
    /// </summary>
    public interface IAppSceneStartupItem
    {
        void Run();
    }
}
