/*
 * Questionnaire report fields that Newtonsoft writes under these exact names; the constructor
 * starts every field as an empty string, so unset fields serialize as "" rather than null.
 */
namespace TorsaRa.ViewModels.Dialog.Windwos
{
	class NpsSendMsgStruct
	{
		public string device_mac { get; set; }

		public string gamepad_type { get; set; }

		public string firmware_version { get; set; }

		public string app_version { get; set; }

		public string problem1 { get; set; }

		public string problem2 { get; set; }

		public string problem3 { get; set; }

		public string problem4 { get; set; }

		public NpsSendMsgStruct()
		{
			device_mac = "";
			gamepad_type = "";
			firmware_version = "";
			app_version = "";
			problem1 = "";
			problem2 = "";
			problem3 = "";
			problem4 = "";
		}
	}
}
