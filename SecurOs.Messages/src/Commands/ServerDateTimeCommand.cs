/*
 * Exposes a registrator's clock reading as a one-way ServerDateTime command: the registrator time,
 * a separate timestamp and the registrator address. Both times are nullable, so a null or
 * non-DateTime stored value comes back as null through CommandsHelper.GetParamValue.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class ServerDateTimeCommand : OutputCommandBase
	{
		public ServerDateTimeCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.ServerDateTime;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public DateTime? RegistratorDateTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["RegistratorDateTime"]);
			}
		}
		public DateTime? DateTimeStamp
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["DateTimeStamp"]);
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
