/*
 * Runs the shared startup routine with the XML-backed device information service once the base WPF
 * startup has completed.
 */
namespace TelnoLio.EventsAndCommandsHelp.Xml
{
    #region Using Directives

    using System.Windows;

    using TelnoLio.EventsAndCommandsHelp.Base;
    using TelnoLio.EventsAndCommandsHelp.Xml.Model;

    #endregion

    public partial class App
    {
        protected override void OnStartup(
            StartupEventArgs e)
        {
            base.OnStartup(e);
            Base.Startup.Run(new DevInfoXmlService());
        }
    }
}
