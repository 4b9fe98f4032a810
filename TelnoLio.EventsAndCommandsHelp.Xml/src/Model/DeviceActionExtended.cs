/*
 * Builds a device action from an action XML element, reading its code, its name, two optional
 * flags and whether it lists parameters.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class DeviceActionExtended : DeviceAction
    {
        #region Public Properties

        /// <summary>
        /// Both flags default to true, so an element that omits the attribute passes the
        /// server-side scenario filter in the service.
        /// </summary>
        public bool IsScenarioAction { get; private set; } = true;

        public bool ExecuteOnServer { get; private set; } = true;

        #endregion

        #region Constructors

        private DeviceActionExtended()
        {
        }

        #endregion

        #region Public Properties

        public bool IsRequireParameters { get; private set; }

        #endregion

        #region Public methods

        public static DeviceActionExtended GetFromXml(XElement description)
        {
            // code and name are required; a missing attribute throws NullReferenceException, and a
            // non-numeric code throws FormatException.
            var ret = new DeviceActionExtended
                      {
                          Code = int.Parse(description.Attribute("code").Value),
                          Name = description.Attribute("name").Value
                      };
            if (description.Attribute("isScenarioAction") != null) {
                ret.IsScenarioAction = bool.Parse(description.Attribute("isScenarioAction").Value);
            }
            if (description.Attribute("executeOnServer") != null) {
                ret.ExecuteOnServer = bool.Parse(description.Attribute("executeOnServer").Value);
            }

            // An empty paramList element counts as no parameters; only a paramList with child
            // elements marks the action as requiring them.
            if (description.Element("paramList") != null && description.Element("paramList").HasElements) {
                ret.IsRequireParameters = true;
            }

            return ret;
        }

        public static IEnumerable<DeviceActionExtended> GetFromXml(IEnumerable<XElement> actionList)
        {
            // Lazy: each element is parsed when the sequence is enumerated.
            return actionList.Select(GetFromXml);
        }

        #endregion
    }
}
