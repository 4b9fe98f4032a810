/*
 * A flat copy of a Bastion event record. BastionConnection.OnNewEvent fills it, and OPCDevice
 * passes it with its text, state and parameter strings to the OPC server's event update.
 */
namespace OPCUASrvDriver
{
	public class DeviceEvent
	{
		public string CARDNO3Byte { get; set; }
		public string CardNo { get; set; }
		public int Code { get; set; }
		public string Text { get; set; }
		public string DetectedStr { get; set; }
		public double ExtDouble { get; set; }
		public int ExtInt { get; set; }
		public string ExtStr1 { get; set; }
		public string ExtStr2 { get; set; }
		public string FULLCARDCODE { get; set; }
		public int MessageId { get; set; }
		public string PinCode { get; set; }
		public int SDN { get; set; }
		public int SiteCode { get; set; }
		/// <summary>
		/// Null when the source record carried no state.
		/// </summary>
		public DeviceStateEntry State { get; set; }
		public System.DateTime Time { get; set; }
		public string UserName { get; set; }
		public string VPath { get; set; }

		// Дополнительные атрибуты
		public string AdditionalParams { get; set; }
		// Параментры события
		public string Parameters { get; set; }
	}
}
