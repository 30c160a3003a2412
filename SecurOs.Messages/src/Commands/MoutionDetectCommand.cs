/*
 * Exposes a motion detection event as a one-way MoutionDetect command, reading the camera name and
 * index, event time, type code and registrator address from its parameter dictionary.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class MoutionDetectCommand : OutputCommandBase
	{
		public MoutionDetectCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.MoutionDetect;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public string CameraName
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["CameraName"]);
			}
		}
		public int? CameraIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["CameraIndex"]);
			}
		}
		public DateTime? MoutionDateTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["MoutionDateTime"]);
			}
		}
		/// <summary>
		/// The only getter here that goes through ValueOrDefault, so an absent MoutionType key
		/// yields null, while the other keys are read with the indexer directly.
		/// </summary>
		public int? MoutionType
		{
			get
			{
				return CommandParams.ValueOrDefault<int?>("MoutionType");
			}
		}
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
