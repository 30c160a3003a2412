/*
 * Carries a camera connection state change from a registrator as a one-way command, reading the
 * camera index, registrator address, state tag and change time from its parameter dictionary.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class CameraConnectionInfoCommand : OutputCommandBase
	{
		public CameraConnectionInfoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.CameraConnectionInfo;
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
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		/// <summary>
		/// A stored value that fails the cast, including null, comes back as 0, which is
		/// DriverEventTag.WriterStart, so that member cannot be told apart from a bad value here.
		/// </summary>
		public DriverEventTag CameraState
		{
			get
			{
				return CommandsHelper.GetParamValue<DriverEventTag>(CommandParams["CameraState"]);
			}
		}
		public DateTime? StateChangedDateTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["StateChangedDateTime"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
