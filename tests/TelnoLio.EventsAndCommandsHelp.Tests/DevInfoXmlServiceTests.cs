/*
 * Checks how the events-and-commands help lists drivers from DDT XML: drivers sorted by id, each
 * followed by its device types, their messages sorted by code and their scenario actions sorted by
 * code. Service feeds XML strings straight into the XML model, so most tests need no files. The
 * first test runs the stock service against a temporary folder tree instead. A non-numeric id,
 * code or priority is expected to fail the whole load with FormatException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using TelnoLio.EventsAndCommandsHelp.Base.Model;
using TelnoLio.EventsAndCommandsHelp.Base.ViewModel;
using TelnoLio.EventsAndCommandsHelp.Xml.Model;
using Xunit;

namespace TelnoLio.EventsAndCommandsHelp.Tests
{
    public class DevInfoXmlServiceTests
    {
        /// <summary>
        /// One device type mixing cases: messages given out of code order, and five actions of
        /// which only 4 and 7 are expected in the listing, since 1 is not a scenario action, 2 runs
        /// on the client and 3 takes a parameter.
        /// </summary>
        private const string DoorDriver =
            @"<driver id='20' name='Двери'>
                <devTypeList>
                  <devType id='3'>
                    <messageList>
                      <message code='2' type='trouble' text='Взлом' priority='5'/>
                      <message code='1' type='Normal' text='Закрыта' priority='1'/>
                    </messageList>
                    <actionList>
                      <action code='7' name='Открыть'/>
                      <action code='4' name='Закрыть' isScenarioAction='true' executeOnServer='True'>
                        <paramList/>
                      </action>
                      <action code='1' name='Не сценарий' isScenarioAction='false'/>
                      <action code='2' name='На клиенте' executeOnServer='false'/>
                      <action code='3' name='С параметром'><paramList><param name='time'/></paramList></action>
                    </actionList>
                  </devType>
                </devTypeList>
              </driver>";

        /// <summary>
        /// Runs the asynchronous load to completion so the facts that use it can stay synchronous.
        /// </summary>
        private static MainViewModel Load(params string[] drivers)
        {
            var viewModel = new MainViewModel(new Service(drivers));
            viewModel.LoadAsync(CancellationToken.None).GetAwaiter().GetResult();
            return viewModel;
        }

        private class Service : DevInfoXmlService
        {
            private readonly string[] _drivers;

            public Service(string[] drivers)
            {
                _drivers = drivers;
            }

            /// <summary>
            /// Parses each given string as a driver element instead of reading files from disk.
            /// </summary>
            public override IConnectionContext GetConnectionContext() =>
                new XmlConnectionContext(DriverExtended.GetFromXml(_drivers.Select(d => XElement.Parse(d))));
        }

        [Fact]
        public async Task ListsDdtFilesUnderTheParentOfTheWorkingFolder()
        {
            // A unique temporary root holds a working folder, a sibling drivers folder and a
            // non-DDT file at its top level.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "work"));
            Directory.CreateDirectory(Path.Combine(root, "drivers"));
            File.WriteAllText(Path.Combine(root, "drivers", "doors.ddt"), DoorDriver);
            File.WriteAllText(Path.Combine(root, "work", "relays.ddt"), "<driver id='10' name='Реле'><devTypeList><devType id='10'/></devTypeList></driver>");
            File.WriteAllText(Path.Combine(root, "notes.xml"), "<driver id='1' name='Не ddt'/>");
            var previous = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(Path.Combine(root, "work"));
                // The stock service is expected to find .ddt files in every folder under the
                // parent of the current directory, here both work and drivers, and to skip
                // notes.xml.
                var viewModel = new MainViewModel(new DevInfoXmlService());
                await viewModel.LoadAsync(CancellationToken.None);

                // Relays (10) come before doors (20) whatever folder they came from; types Normal
                // and trouble show as Нормальное and Тревожное, and action 4 still counts despite
                // its empty paramList.
                Assert.Equal(
                    new[]
                    {
                        "Драйвер: Реле Код: 10",
                        "Тип устройства: Реле Код: 10",
                        "Драйвер: Двери Код: 20",
                        "Тип устройства: Дверь Код: 3",
                        "Код: 1 Текст: Закрыта Тип: Нормальное Приоритет: 1",
                        "Код: 2 Текст: Взлом Тип: Тревожное Приоритет: 5",
                        "Код: 4 Команда: Закрыть",
                        "Код: 7 Команда: Открыть"
                    },
                    viewModel.Items.Select(i => i.ToString()));
            }
            finally
            {
                // The old working directory is restored first so the temporary tree is no longer
                // in use when it is deleted.
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void DriversComeByIdAndDeviceTypesWithoutListsStandAlone()
        {
            var viewModel = Load(
                "<driver id='9' name='Б'><devTypeList><devType id='1'><messageList/></devType><devType id='2'><actionList/></devType></devTypeList></driver>",
                "<driver id='5' name='А'/>");

            // Driver 5 comes first though given second; device types that have only empty lists
            // still get their own line, with nothing under them.
            Assert.Equal(
                new[] { "Драйвер: А Код: 5", "Драйвер: Б Код: 9", "Тип устройства: Телекамера Код: 1", "Тип устройства: Группа телекамер Код: 2" },
                viewModel.Items.Select(i => i.ToString()));
        }

        [Theory]
        [InlineData("<driver id='x' name='А'/>")]
        [InlineData("<driver id='1' name='А'><devTypeList><devType id=''/></devTypeList></driver>")]
        [InlineData("<driver id='1' name='А'><devTypeList><devType id='1'><messageList><message code='1' type='Normal' text='Т' priority='высокий'/></messageList></devType></devTypeList></driver>")]
        public void ANonNumericAttributeFailsTheListing(string driver)
        {
            // Whether the bad value is a driver id, an empty device type id or a priority, the
            // load fails instead of skipping that entry.
            Assert.Throws<FormatException>(() => Load(driver));
        }
    }
}
