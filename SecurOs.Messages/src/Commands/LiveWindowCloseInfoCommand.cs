/*
 * Describes a closing live-mode window as a one-way command carrying the camera index, window
 * rectangle, remember flag and registrator address. Each getter performs a fresh indexer lookup
 * and a lenient cast through CommandsHelper.GetParamValue.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class LiveWindowCloseInfoCommand : OutputCommandBase
	{
		public LiveWindowCloseInfoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.LiveWindowCloseInfo;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		/// <summary>
		/// Sealed here, so no subclass can replace how the parameter dictionary is stored.
		/// </summary>
		public sealed override CommandParamsDictionary<string, object> CommandParams { get; protected set; }
		public int? CameraIndex
		{
			get
			{
				return CommandsHelper.GetParamValue<int?>(CommandParams["CameraIndex"]);
			}
		}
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
		/// <summary>
		/// A stored null, or a non-bool value such as the string "true", fails the cast and reads
		/// as false.
		/// </summary>
		public bool RememberWindow
		{
			get
			{
				return CommandsHelper.GetParamValue<bool>(CommandParams["RememberWindow"]);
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
