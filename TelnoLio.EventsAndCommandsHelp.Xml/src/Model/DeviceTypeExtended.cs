/*
 * Builds a device type from a device XML element: the numeric id attribute, a display name looked
 * up in a fixed table, and the message and action lists parsed by DeviceMessageExtended and
 * DeviceActionExtended. DriverExtended calls the sequence overload for the children of its
 * devTypeList element. The service later finds entries by Id and reads the two lists. Both lists
 * are materialized with ToList, so repeated reads of one device type object reuse the same parsed
 * messages and actions.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class DeviceTypeExtended : DeviceType
    {
        #region Static Fields

        /// <summary>
        /// Maps device type ids to Russian display names and covers ids 0 through 48 without gaps.
        /// It is shared by every instance and is only read, in GetFromXml; an id that is absent
        /// here leaves Name at its default.
        /// </summary>
        private static Dictionary<int, string> DeviceNamesDict = new Dictionary<int, string>
                                                                 {
                                                                     { 0, "Система" },
                                                                     { 1, "Телекамера" },
                                                                     { 2, "Группа телекамер" },
                                                                     { 3, "Дверь" },
                                                                     { 4, "Ворота" },
                                                                     { 5, "Контроллер" },
                                                                     { 6, "Охранный шлейф" },
                                                                     { 7, "Металлодетектор" },
                                                                     { 8, "Пожарный шлейф" },
                                                                     { 9, "Тревожная кнопка" },
                                                                     { 10, "Реле" },
                                                                     { 11, "План" },
                                                                     { 12, "Тревожный вход" },
                                                                     { 13, "Раздел" },
                                                                     { 14, "Адресный дымовой датчик" },
                                                                     { 15, "Адресный тепловой датчик" },
                                                                     { 16, "Адресная пожарная кнопка" },
                                                                     { 17, "Адресный подшлейф" },
                                                                     { 18, "Пожарная группа" },
                                                                     { 19, "Считыватель" },
                                                                     { 20, "Клавиатура" },
                                                                     { 21, "Круглосуточная охрана" },
                                                                     { 22, "Турникет" },
                                                                     { 23, "Модуль мониторинга" },
                                                                     { 24, "Модуль управления" },
                                                                     { 25, "Шлюз" },
                                                                     { 26, "Сервер" },
                                                                     { 27, "Группа разделов" },
                                                                     { 28, "КСК" },
                                                                     { 29, "Оператор ОПС" },
                                                                     { 30, "Пользователь ОПС" },
                                                                     { 31, "Локальный раздел" },
                                                                     { 32, "Адресное устройство" },
                                                                     { 33, "Радиорасширитель" },
                                                                     { 34, "Глобальный раздел" },
                                                                     { 35, "Маршрут" },
                                                                     { 36, "Контрольная точка" },
                                                                     { 37, "Виртуальное устройство 1" },
                                                                     { 38, "Виртуальное устройство 2" },
                                                                     { 39, "Виртуальное устройство 3" },
                                                                     { 40, "Сетевая группа" },
                                                                     { 41, "Контроллер Elsys-MB-IP" },
                                                                     { 42, "Последовательный порт" },
                                                                     { 43, "Группа" },
                                                                     { 44, "Панель Esa" },
                                                                     { 45, "Панель Mesa" },
                                                                     { 46, "Сценарий" },
                                                                     { 47, "Группа ОПС" },
                                                                     { 48, "Светильник" }
                                                                 };

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances come only from GetFromXml.
        /// </summary>
        private DeviceTypeExtended()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null, not empty, when the element has no messageList child; the service's
        /// null-conditional chain turns that into a null result.
        /// </summary>
        public List<DeviceMessageExtended> DeviceMessageList { get; private set; }

        /// <summary>
        /// Null when actionList is absent, and the service's action query handles it the same way.
        /// </summary>
        public List<DeviceActionExtended> DeviceActionList { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Each list is built only if its container element exists; an empty container yields an
        /// empty list, not null.
        /// </summary>
        public static DeviceTypeExtended GetFromXml(XElement deviceInfo)
        {
            var ret = new DeviceTypeExtended();
            // id is required and must be an integer; a missing attribute throws
            // NullReferenceException, and text such as "x" throws FormatException.
            ret.Id = int.Parse(deviceInfo.Attribute("id").Value);
            // Example: id 3 takes the table's entry for 3; id 60 matches nothing, and Name stays
            // unset.
            if (DeviceNamesDict.TryGetValue(ret.Id, out var devName)) {
                ret.Name = devName;
            }

            if (deviceInfo.Element("messageList") != null) {
                // Elements() takes every child whatever its tag name, so any element inside
                // messageList is parsed as a message and must carry the message attributes.
                ret.DeviceMessageList =
                    deviceInfo.Element("messageList").Elements().Select(DeviceMessageExtended.GetFromXml).ToList();
            }

            if (deviceInfo.Element("actionList") != null) {
                // As with messages, every child of actionList is parsed as an action, in document
                // order.
                ret.DeviceActionList = deviceInfo.Element("actionList").Elements().Select(DeviceActionExtended.GetFromXml).ToList();
            }

            return ret;
        }

        public static IEnumerable<DeviceTypeExtended> GetFromXml(IEnumerable<XElement> deviceList)
        {
            // Lazy: each element is parsed on enumeration, so a sequence enumerated twice builds
            // new objects each time.
            return deviceList.Select(GetFromXml);
        }

        #endregion
    }
}
