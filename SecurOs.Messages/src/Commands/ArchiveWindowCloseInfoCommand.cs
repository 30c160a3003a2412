/*
 * Exposes the parameters of a one-way archive window close notice: the camera, the window
 * rectangle, the registrator address, a time and a remember-window flag. Every getter reads its
 * key through the indexer and converts it with CommandsHelper.GetParamValue on each access, so
 * later changes to the dictionary show through.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class ArchiveWindowCloseInfoCommand : OutputCommandBase
	{
		public ArchiveWindowCloseInfoCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.ArchiveWindowCloseInfo;
			CommandType = MessageCommandType.NoResponse;
			CommandParams = commandParams;
		}
		/// <summary>
		/// Sealed, so subclasses of this command cannot override the parameter dictionary again.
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
		public string RegistratorIP
		{
			get
			{
				return CommandsHelper.GetParamValue<string>(CommandParams["RegistratorIP"]);
			}
		}
		/// <summary>
		/// This time is not nullable, so a stored null or a non-DateTime value makes the cast fail
		/// and returns DateTime.MinValue rather than null.
		/// </summary>
		public DateTime Time
		{
			get
			{
				return CommandsHelper.GetParamValue<DateTime>(CommandParams["Time"]);
			}
		}
		public bool RememberWindow
		{
			get
			{
				return CommandsHelper.GetParamValue<bool>(CommandParams["RememberWindow"]);
			}
		}
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
