/*
 * Collects one questionnaire answer, made of a score and three text answers, and sends it as JSON.
 * Serialize copies the score, the answers, the selected device's details and the running
 * assembly's version into an NpsSendMsgStruct. PostEventUrl posts that JSON synchronously, reads
 * the reply and logs any failure instead of throwing.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Net;

using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;

using LibCommon.Utils;

using Newtonsoft.Json;

using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

using TorsaRa.Views.Dialog.Windwos;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
	public class QuestionaireInformation
	{
		private const string SendApiUrl = "https://data.example/api/nps/report";

		public int Mark { get; set; }

		public string Q2Text { get; set; }

		public string Q3Text { get; set; }

		public string Q4Text { get; set; }

		public string DeviceMac { get; set; }

		public QuestionaireInformation()
		{
			this.Mark = 0;
			this.Q2Text = null;
			this.Q3Text = null;
			this.Q4Text = null;

			// Falls back to "Unknown" when no device is selected; Serialize does not read this
			// property and takes the MAC from UniqueData itself.
			DeviceMac = null == UniqueData.SelFDGDeviceInfo ? 
				"Unknown" : UniqueData.SelFDGDeviceInfo.DeviceMac;
		}

		/// <summary>
		/// Example: Mark 4 and a null Q2Text give problem1 "4" and problem2 ""; with no selected
		/// device, the device fields keep their empty defaults.
		/// </summary>
		public string Serialize()
		{
			NpsSendMsgStruct struct_info = new NpsSendMsgStruct();
			if (UniqueData.SelFDGDeviceInfo != null)
			{
				struct_info.device_mac = UniqueData.SelFDGDeviceInfo.DeviceMac;
				struct_info.gamepad_type = UniqueData.SelFDGDeviceInfo.FirmwareName;
				struct_info.firmware_version = UniqueData.SelFDGDeviceInfo.FirmwareVersion;
			}
			struct_info.app_version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			struct_info.problem1 = Mark.ToString();
			struct_info.problem2 = Q2Text == null ? "" : Q2Text;
			struct_info.problem3 = Q3Text == null ? "" : Q3Text;
			struct_info.problem4 = Q4Text == null ? "" : Q4Text;
			return JsonConvert.SerializeObject(struct_info);
		}

		public void PostEventUrl()
		{
			string rsltInfo = "";
			try
			{
				// Turning off Expect: 100-continue, both globally and on this request's
				// ServicePoint, sends the body at once instead of waiting for an interim 100
				// reply.
				ServicePointManager.Expect100Continue = false;
				HttpWebRequest request = WebRequest.Create(SendApiUrl) as HttpWebRequest;
				request.ServicePoint.Expect100Continue = false;
				request.Method = "POST";
				request.ContentType = "application/json";
				Stream stream = request.GetRequestStream();
				byte[] buf = System.Text.Encoding.UTF8.GetBytes(Serialize());
				stream.Write(buf, 0, buf.Length);
				stream.Close();
				// GetResponse throws WebException for error status codes, so those also reach the
				// catch.
				HttpWebResponse response = request.GetResponse() as HttpWebResponse;
				Stream resStream = response.GetResponseStream();
				using (StreamReader reader = new StreamReader(resStream, Encoding.UTF8))
				{
					rsltInfo = reader.ReadToEnd();
				}
			}
			catch(Exception ex)
			{
				// Every failure is logged locally and sent through ALiErrLogUtils, and the caller
				// gets no error back.
				FLog.LogException(ex);
				Common.Utils.ALiErrLogUtils.SendLogToServer(ex);
			}
		}
	}
}
