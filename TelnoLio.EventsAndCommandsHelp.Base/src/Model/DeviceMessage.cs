/*
 * Holds an event message's code, text and priority, which only subclasses set; it has no ToString
 * override.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    public class DeviceMessage
    {
        #region Public Properties

        public int Code { get; protected set; }

        public string Text { get; protected set; }

        public int Priority { get; protected set; }

        #endregion
    }
}
