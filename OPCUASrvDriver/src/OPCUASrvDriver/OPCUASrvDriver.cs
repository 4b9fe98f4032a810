/*
 * Defines the message callback signature and enums for tag grouping and message kinds.
 */
namespace OPCUASrvDriver
{
    public delegate void NewMessageHandler(BastionMessage message);

    public enum TagsMode
    {
        ByConnection = 0,
        ByTypeDevices = 1
    }

    public enum MessageType
    {
        /// <summary>
        /// Numbering skips 2, so a cast from the raw value 2 names no member.
        /// </summary>
        Event = 1,
        State = 3,
        ClearState = 4,
    }
}
