/*
 * Flattens the service's data into one list, depth first. For example, driver D with type T1
 * (messages M1 and M2, action A1) and type T2 (nothing) yields D, T1, M1, M2, A1, T2. Each query
 * is awaited before the next one runs, and all of them share one context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelnoLio.EventsAndCommandsHelp.Base.Model;

namespace TelnoLio.EventsAndCommandsHelp.Base.ViewModel
{
    /// <summary>
    /// Walks drivers, their device types, event messages and scenario actions into one list,
    /// an item a line.
    /// </summary>
    public class MainViewModel : NotifyPropertyChangedBase
    {
        private readonly DevInfoServiceBase _service;

        public MainViewModel(DevInfoServiceBase service)
        {
            _service = service;
        }

        public List<object> Items { get; private set; } = new List<object>();

        public async Task LoadAsync(CancellationToken token)
        {
            var items = new List<object>();
            var context = _service.GetConnectionContext();
            // A query that returns null counts as empty instead of failing the loop.
            foreach (var driver in await _service.GetDrivers(context, token) ?? Enumerable.Empty<Driver>())
            {
                items.Add(driver);
                foreach (var devType in await _service.GetDeviceTypesByDriver(context, driver, token) ?? Enumerable.Empty<DeviceType>())
                {
                    items.Add(devType);
                    items.AddRange(await _service.GetMessageTypesByDriverAndDeviceType(context, driver, devType, token) ?? Enumerable.Empty<DeviceMessage>());
                    items.AddRange(await _service.GetScActionsByDriverAndDeviceType(context, driver, devType, token) ?? Enumerable.Empty<DeviceAction>());
                }
            }

            // Items is replaced only after the whole walk, so a query that throws, as on
            // cancellation, leaves the previous list with no change notice.
            Items = items;
            OnPropertyChanged(nameof(Items));
        }
    }
}
