/*
 * Holds a driver's id and name, which only subclasses can set; ToString gives the name, then the
 * id.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    public class Driver
    {
        #region Public Properties

        public int Id { get; protected set; }

        public string Name { get; protected set; }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return $"Драйвер: {Name} Код: {Id}";
        }

        #endregion
    }
}
