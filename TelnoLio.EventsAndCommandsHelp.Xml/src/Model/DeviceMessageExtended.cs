/*
 * Builds a device message from a message XML element and formats it as a Russian-language summary
 * line with code, text, type and priority.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class DeviceMessageExtended : DeviceMessage
    {
        #region Enums

        /// <summary>
        /// Matched by name from the type attribute, ignoring case.
        /// </summary>
        public enum MessageType
        {
            Undefined,

            Normal,

            Trouble,

            Fault,

            Reserverd
        }

        #endregion

        #region Constructors

        private DeviceMessageExtended()
        {
        }

        #endregion

        #region Public Properties

        public MessageType TypeExtended { get; private set; }

        #endregion

        #region Public methods

        public static DeviceMessageExtended GetFromXml(XElement description)
        {
            // All four attributes are required. Enum.Parse ignores case, so type="fault" gives
            // Fault, and it also accepts a number, so "2" gives Trouble.
            return
                new DeviceMessageExtended
                {
                    Code = int.Parse(description.Attribute("code").Value),
                    TypeExtended = (MessageType)Enum.Parse(typeof(MessageType), description.Attribute("type").Value, true),
                    Text = description.Attribute("text").Value,
                    Priority = int.Parse(description.Attribute("priority").Value)
                };
        }

        public static IEnumerable<DeviceMessageExtended> GetFromXml(IEnumerable<XElement> deviceMessageList)
        {
            return deviceMessageList.Select(GetFromXml);
        }

        public override string ToString()
        {
            // Starts empty, so a type value outside the named members, such as one parsed from
            // "9", prints with a blank type label.
            string strType = "";
            switch (TypeExtended) {
                case MessageType.Normal:
                    strType = "Нормальное";
                    break;
                case MessageType.Trouble:
                    strType = "Тревожное";
                    break;
                case MessageType.Fault:
                    strType = "Неисправность";
                    break;
                case MessageType.Undefined:
                    strType = "Не определено";
                    break;
                case MessageType.Reserverd:
                    strType = "Зарезервировано";
                    break;
            }

            // Example: code 5, text Door open, type Trouble and priority 2 yield a labelled line
            // with those four values in that order.
            return $"Код: {Code} Текст: {Text} Тип: {strType} Приоритет: {Priority}";
        }

        #endregion
    }
}
