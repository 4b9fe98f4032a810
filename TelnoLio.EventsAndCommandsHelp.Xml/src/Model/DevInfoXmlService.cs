/*
 * Answers driver, device type, message and action queries from driver description files found on
 * disk. GetConnectionContext builds an XmlConnectionContext over those files, and each query casts
 * the given context back to that type and walks its driver tree by id. Results are wrapped in
 * already completed tasks. A context of another type, an unmatched driver id or an absent list
 * gives a null sequence rather than an exception.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;


    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class DevInfoXmlService : DevInfoServiceBase
    {
        #region Constants, events, delegates and static fields

        private const string DriverInfoFileExtension = "*.ddt";

        #endregion

        #region Private methods

        private string GetSearchDirectory()
        {
            // Searches from the parent of the working directory, so running from app/bin scans app
            // and, because of the caller's search option, every folder below it.
            return Directory.GetParent(Directory.GetCurrentDirectory()).FullName;
        }


        #endregion

        #region Public methods

        public override IConnectionContext GetConnectionContext()
        {
            var driverInfoFiles =
                Directory.EnumerateFiles(GetSearchDirectory(), DriverInfoFileExtension, SearchOption.AllDirectories);
            // Every step here is lazy: files are loaded and parsed only when DriversInfo is
            // enumerated, so malformed XML surfaces from the query methods, and each query rereads
            // the files.
            return new XmlConnectionContext(DriverExtended.GetFromXml(driverInfoFiles?.Select(f => XElement.Load(f))));
        }

        public override Task<IEnumerable<Driver>> GetDrivers(IConnectionContext context, CancellationToken token)
        {
            return Task.FromResult((context as XmlConnectionContext)?.DriversInfo?.OrderBy(d => d.Id)?.Select(d => d as Driver));
        }

        public override Task<IEnumerable<DeviceType>> GetDeviceTypesByDriver(
            IConnectionContext context,
            Driver drv,
            CancellationToken token)
        {
            return
                Task.FromResult(
                    (context as XmlConnectionContext)?.DriversInfo?.FirstOrDefault(d => d.Id == drv?.Id)?.DevTypeList?.Select(dt => dt as DeviceType));
        }

        public override Task<IEnumerable<DeviceMessage>> GetMessageTypesByDriverAndDeviceType(
            IConnectionContext context,
            Driver drv,
            DeviceType devType,
            CancellationToken token)
        {
            return
                Task.FromResult(
                    (context as XmlConnectionContext)?.DriversInfo?.FirstOrDefault(d => d.Id == drv?.Id)?.DevTypeList?.FirstOrDefault(dt => dt.Id == devType.Id)?.DeviceMessageList?.OrderBy(dm => dm.Code)?.Select(dm => dm as DeviceMessage));
        }

        public override Task<IEnumerable<DeviceAction>> GetScActionsByDriverAndDeviceType(
            IConnectionContext context,
            Driver drv,
            DeviceType devType,
            CancellationToken token)
        {
            // Keeps only actions that run on the server, are marked as scenario actions and take
            // no parameters, ordered by code.
            return
                Task.FromResult(
                    (context as XmlConnectionContext)?.DriversInfo?.FirstOrDefault(d => d.Id == drv?.Id)?.DevTypeList?.FirstOrDefault(dt => dt.Id == devType.Id)?.DeviceActionList?.Where(da => da.ExecuteOnServer && da.IsScenarioAction && !da.IsRequireParameters)?.OrderBy(da => da.Code)?.Select(da => da as DeviceAction));
        }

        #endregion
    }
}
