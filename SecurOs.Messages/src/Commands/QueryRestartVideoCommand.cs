/*
 * Exposes a one-way request to restart live video by registrator address, camera index and stream
 * id. Each value is read from the parameter dictionary at access time and cast leniently, so a
 * mismatched type comes back as null instead of throwing.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class QueryRestartVideoCommand : OutputCommandBase
	{
		public QueryRestartVideoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.QueryRestartVideo;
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
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
