/*
 * Declares the abstract queries that MainViewModel walks in order: a context, then drivers, then
 * each driver's device types, then the messages and actions for each driver and type. Each query
 * takes the same context and a cancellation token.
 */
namespace TelnoLio.EventsAndCommandsHelp.Base.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// Source of drivers, their device types, event messages and scenario actions.
    /// </summary>
    public abstract class DevInfoServiceBase
    {
        #region Public methods

        /// <summary>
        /// MainViewModel calls this once per load and passes the result to every query of that
        /// load.
        /// </summary>
        public abstract IConnectionContext GetConnectionContext();

        public abstract Task<IEnumerable<Driver>> GetDrivers(IConnectionContext context, CancellationToken token);

        public abstract Task<IEnumerable<DeviceType>> GetDeviceTypesByDriver(
            IConnectionContext context,
            Driver drv,
            CancellationToken token);

        public abstract Task<IEnumerable<DeviceMessage>> GetMessageTypesByDriverAndDeviceType(
            IConnectionContext context,
            Driver drv,
            DeviceType devType,
            CancellationToken token);

        public abstract Task<IEnumerable<DeviceAction>> GetScActionsByDriverAndDeviceType(
            IConnectionContext context,
            Driver drv,
            DeviceType devType,
            CancellationToken token);

        #endregion
    }
}
