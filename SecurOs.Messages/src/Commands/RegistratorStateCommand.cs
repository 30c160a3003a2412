/*
 * Reports whether a registrator is connected, along with its address and a timestamp, as a one-way
 * RegistratorConnectionState command. Connected is nullable here, so a stored null or a non-bool
 * value reads as null rather than false. The factory in CommandsHelper maps
 * RegistratorConnectionState to this class.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class RegistratorStateCommand : OutputCommandBase
	{
		public RegistratorStateCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.RegistratorConnectionState;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public sealed override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public bool? Connected
		{
			get
			{
				return CommandsHelper.GetParamValue<bool?>(CommandParams["Connected"]);
			}
		}
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		public DateTime? TimeStamp
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["TimeStamp"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
