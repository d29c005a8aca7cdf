/*
 * Declares a single logging method that takes one message string.
 */
namespace GloryBridge
{
    public interface ILogger
    {
        void Log(string mensaje);
    }
}
