namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    /// <summary>
    /// Whatever a DevInfoServiceBase needs to answer its queries: a connection or loaded data.
    /// </summary>
    public interface IConnectionContext
    {
    }
}
