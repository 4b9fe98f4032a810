/*
 * Holds a device type's id and name, which only subclasses can set; ToString puts the name before
 * the id.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    public class DeviceType
    {
        #region Public Properties

        public int Id { get; protected set; }

        public string Name { get; protected set; }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return $"Тип устройства: {Name} Код: {Id}";
        }

        #endregion
    }
}
