/*
 * Builds a driver from a driver XML element, with its id, its name and the device types listed
 * under devTypeList.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class DriverExtended : Driver
    {
        #region Constructors

        private DriverExtended()
        {
        }

        #endregion

        #region Public Properties

        public List<DeviceTypeExtended> DevTypeList { get; private set; }

        #endregion

        #region Public methods

        public static DriverExtended GetFromXml(XElement driverTypeInfo)
        {
            // id and name are required. A missing devTypeList leaves DevTypeList null, which the
            // service's queries turn into null results; ToList parses all device types at once.
            return
                new DriverExtended
                {
                    Id = int.Parse(driverTypeInfo.Attribute("id").Value),
                    Name = driverTypeInfo.Attribute("name").Value,
                    DevTypeList =
                        driverTypeInfo.Element("devTypeList")?.Elements().Select(DeviceTypeExtended.GetFromXml).ToList()
                };
        }

        public static IEnumerable<DriverExtended> GetFromXml(IEnumerable<XElement> driverTypeInfo)
        {
            // Lazy Select, so drivers are parsed each time the returned sequence is enumerated.
            return driverTypeInfo.Select(GetFromXml);
        }

        #endregion
    }
}
