/*
 * Exposes a one-way request for the recorded archive intervals of one camera stream. It reads the
 * start time, registrator address, camera and window indices and a stream identifier from its
 * parameter dictionary at each access.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class GetArchiveIntervalsCommand : OutputCommandBase
	{
		public GetArchiveIntervalsCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.GetArchiveIntervals;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public DateTime? StartTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["StartTime"]);
			}
		}
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		public int? CameraIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["CameraIndex"]);
			}
		}
		/// <summary>
		/// Returns null both for a stored null and for a number stored as another type, such as a
		/// boxed long.
		/// </summary>
		public int? WindowIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["WindowIndex"]);
			}
		}
		public string StreamID
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["StreamID"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
