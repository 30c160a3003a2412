/*
 * Wraps a parameter dictionary as a one-way AlarmWindowCloseInfo command, exposing the camera
 * index, window rectangle and registrator address as typed read-only getters. Each getter looks up
 * its key with the indexer at access time and passes the value through
 * CommandsHelper.GetParamValue. A stored value of the wrong type therefore yields the type's
 * default instead of throwing.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class AlarmWindowCloseInfoCommand : OutputCommandBase
	{
		public AlarmWindowCloseInfoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.AlarmWindowCloseInfo;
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
		/// <summary>
		/// A stored boxed int such as 5 does not unbox to double, so the cast fails and this
		/// returns 0.0.
		/// </summary>
		public double CoordinateX
		{
			get
			{
				return CommandsHelper.GetParamValue<double>(CommandParams["CoordinateX"]);
			}
		}
		public double CoordinateY
		{
			get
			{
				return CommandsHelper.GetParamValue<double>(CommandParams["CoordinateY"]);
			}
		}
		public double Height
		{
			get
			{
				return CommandsHelper.GetParamValue<double>(CommandParams["Height"]);
			}
		}
		public double Width
		{
			get
			{
				return CommandsHelper.GetParamValue<double>(CommandParams["Width"]);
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
