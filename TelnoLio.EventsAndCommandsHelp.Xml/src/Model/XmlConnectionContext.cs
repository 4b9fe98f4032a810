/*
 * Holds the driver sequence that the XML service queries and refuses a null sequence at
 * construction.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using TelnoLio.EventsAndCommandsHelp.Base.Model;

    #endregion

    internal class XmlConnectionContext : ConnectionContextBase
    {
        #region Constructors

        internal XmlConnectionContext(IEnumerable<DriverExtended> driversInfo)
        {
            // Only the reference is checked; the sequence is not enumerated here, so its files are
            // read and parsed later, by the first query.
            if (driversInfo == null) {
                throw new NullReferenceException(nameof(driversInfo));
            }

            DriversInfo = driversInfo;
        }

        #endregion

        #region Public Properties

        public IEnumerable<DriverExtended> DriversInfo { get; private set; }

        #endregion
    }
}
