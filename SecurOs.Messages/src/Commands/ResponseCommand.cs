/*
 * Carries the outcome of an earlier command from a registrator: its address, a nullable success
 * flag and error text, each read at access time from the parameter dictionary. It is itself tagged
 * NoResponse, marking it as one-way.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class ResponseCommand : OutputCommandBase
	{
		public ResponseCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.ResponseCommand;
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
		public bool? Result
		{
			get
			{
				return CommandsHelper.GetParamValue<bool?>(CommandParams["Result"]);
			}
		}
		public string Error
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["Error"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
