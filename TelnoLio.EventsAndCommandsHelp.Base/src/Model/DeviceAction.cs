/*
 * Holds an action's code and name, which only subclasses can set; ToString gives the code, then
 * the command name.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    public class DeviceAction
    {
        #region Public Properties

        public int Code { get; protected set; }

        public string Name { get; protected set; }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return $"Код: {Code} Команда: {Name}";
        }

        #endregion
    }
}
