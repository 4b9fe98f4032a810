/*
 * An empty abstract base that context classes may derive from to implement IConnectionContext.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    public abstract class ConnectionContextBase : IConnectionContext
    {
    }
}
