/*
 * Presents registrator status as a one-way RegistratorInfo command: camera count, connection
 * state, address, server time, timestamp, a camera list string and a connected flag. Every getter
 * reads its key through the indexer and converts it with CommandsHelper.GetParamValue.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class RegistratorInfoCommand : OutputCommandBase
	{
		public RegistratorInfoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.RegistratorInfo;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		public sealed override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public int? CameraCount
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["CameraCount"]);
			}
		}
		/// <summary>
		/// A failed or null cast returns 0, which is ConnectionState.Connecting, so it cannot be
		/// told apart from a real Connecting value.
		/// </summary>
		public ConnectionState State
		{
			get
			{
				return CommandsHelper.GetParamValue<ConnectionState>(CommandParams["State"]);
			}
		}
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		public DateTime? ServerTime
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["ServerTime"]);
			}
		}
		public DateTime? TimeStamp
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime?>(CommandParams["TimeStamp"]);
			}
		}
		/// <summary>
		/// Returned as the stored string; this class does no parsing of it.
		/// </summary>
		public string CameraInfoList
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["CameraInfoList"]);
			}
		}
		public bool Connected
		{
			get
			{
				return CommandsHelper.GetParamValue<bool>(CommandParams["Connected"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
