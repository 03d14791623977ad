/*
 * Run once, there and back forever, or there and back once.
 */
namespace Beldaria
{
    public enum PlayMode
    {
        Once,
        PingPong,
        PingPongOnce
    }
}
