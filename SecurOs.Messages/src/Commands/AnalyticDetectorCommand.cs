/*
 * Presents an analytic detector event, received as a parameter dictionary, through typed getters
 * for camera, time, payload text, source registrator and event type code. The command is tagged
 * AnalyticDetector and NoResponse. Each getter reads its key through the indexer and
 * CommandsHelper.GetParamValue, which turns a failed cast into null for the nullable and string
 * properties.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class AnalyticDetectorCommand : OutputCommandBase
	{
		public AnalyticDetectorCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.AnalyticDetector;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public int? CameraIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["CameraIndex"]);
			}
		}
		public DateTime? Time
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["Time"]);
			}
		}
		public string Data
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["Data"]);
			}
		}
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		public int? EventType
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["EventType"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
