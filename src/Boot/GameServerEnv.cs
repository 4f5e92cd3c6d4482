/*
 * Three server environments, dev (0), staging (1) and live (2).
 */
namespace Boot
{
    public enum GameServerENV
    {
        dev,
        staging,
        live
    }
}
