// Stand-in for the host platform's program: it does the host's part in loading the driver and
// turns typed commands into what the host would do.
using System;
using System.Linq;
using Jaldevan.Bastion.Com;
using OPCUASrvDriver;

namespace BastionHost
{
	public class Host
	{
		private const string Usage =
			"Команды: event <SDN> <код> <приоритет> <текст> | state <SDN> <код состояния> | config | reload | quit";

		public Host(Core core) {
			Core = core;
		}

		public Core Core { get; }
		public IBCustomDeviceClass DeviceClass { get; private set; }
		public IBCustomDevice Device { get; private set; }
		public IBNetDriver Net { get; private set; }

		private Device DriverDevice => (Device)OPCHelper.GetThisDriverDevice(Core);

		/// <summary>
		/// Registers and loads the driver, then runs the licence step.
		/// </summary>
		public void Load() {
			OPCInfo.Reg(typeof(OPCInfo));
			var info = (IBDriverInfo2)new OPCInfo();
			var classType = typeof(OPCInfo).Assembly.GetTypes().First(t => t.GUID == info.DriverClassCLSID);

			DeviceClass = (IBCustomDeviceClass)Activator.CreateInstance(classType);
			DeviceClass.Core = Core;
			Device = (IBCustomDevice)DeviceClass.CreateInst(0, 0);
			Net = DeviceClass.CreateClient(0, 0);

			foreach (var listId in Core.Licenses.Lists.Keys.ToList()) {
				Device.UpdateLicenseLimit(listId);
				Device.ReceiveLimit(listId, Core.Licenses.GetLimit(listId));
			}
		}

		/// <summary>
		/// Carries out one typed command; false after quit.
		/// </summary>
		public bool Execute(string line) {
			var words = line.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries);
			switch (words.FirstOrDefault()) {
				case "event" when words.Length == 5:
					Core.Events.Raise(new MsgRecord { SDN = int.Parse(words[1]), Code = int.Parse(words[2]), Priority = int.Parse(words[3]), PreparedText = words[4] });
					break;
				case "state" when words.Length == 3:
					Core.Devices.SetState(int.Parse(words[1]), int.Parse(words[2]));
					break;
				case "config":
					Net.ControlDevice(DriverDevice.DeviceNo, DriverDevice.DevType, 0, "", TControlSource.IC_SOURCE_DEFAULT, "");
					break;
				case "reload":
					DeviceClass.ReloadConfig(DriverDevice.DeviceNo);
					Console.WriteLine("Параметры драйвера перечитаны");
					break;
				case "quit":
					Device.DestroyDone();
					OPCInfo.Unreg(typeof(OPCInfo));
					return false;
				default:
					Console.WriteLine(Usage);
					break;
			}
			return true;
		}

		public static void Main() {
			var core = new Core();
			core.Devices.Add(1, Consts.DriverID, 26, "OPC UA сервер");
			var controller = core.Devices.Add(100, 0x1000000, 5, "Контроллер СКУД");
			var group = core.Devices.Add(101, 0x1000000, 43, "Группа дверей", controller);
			core.Devices.Add(102, 0x1000000, 3, "Дверь 1", group);
			core.Devices.Add(103, 0x1000000, 3, "Дверь 2", group);
			core.Devices.Add(104, 0x1000000, 19, "Считыватель 1", controller);
			var fire = core.Devices.Add(200, Consts.RestrictedDriverId, 5, Consts.RestrictedDriverName);
			core.Devices.Add(201, Consts.RestrictedDriverId, 8, "Пожарный шлейф 1", fire);
			core.Operators.Add("operator", "operator", 2);

			var host = new Host(core);
			host.Load();
			Console.WriteLine(Usage);

			string line;
			while ((line = Console.ReadLine()) != null && host.Execute(line)) {
			}
		}
	}
}
