/*
 * Wraps a one-way request to restart archive playback. It exposes the registrator address, camera
 * index, stream id, start time and window index from its parameter dictionary through lenient
 * GetParamValue casts.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class QueryRestartArchiveVideoCommand : OutputCommandBase
	{
		public QueryRestartArchiveVideoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.QueryRestartArchiveVideo;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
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
		public string StreamID
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["StreamID"]);
			}
		}
		/// <summary>
		/// Returns null for a stored null, and also for a time stored as text, since a string does
		/// not unbox to DateTime.
		/// </summary>
		public DateTime? StartTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["StartTime"]);
			}
		}
		public int? WindowIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["WindowIndex"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
