/*
 * Tags a parameter dictionary as a one-way SetPolyscreenSettings command with no typed getters of
 * its own. Callers read its settings through CommandParams or the inherited Driver, TypeAnswer and
 * CameraId.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class SetPolyscreenSettingsCommand : OutputCommandBase
	{
		public SetPolyscreenSettingsCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.SetPolyscreenSettings;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
