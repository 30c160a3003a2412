/*
 * Reports live window placement for a camera as a one-way CoordinatesLiveWindow command, exposing
 * the window rectangle and registrator address from its parameter dictionary. Getters read their
 * keys on each access through the indexer and CommandsHelper.GetParamValue.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public class CoordinatesLiveWindowCommand : OutputCommandBase
	{
		public CoordinatesLiveWindowCommand(CommandParamsDictionary<string, object> commandParams)
		{
			Commands = CommandsType.CoordinatesLiveWindow;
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
		/// The four geometry getters return 0.0 both for a stored null and for a number stored as
		/// another type, for example a boxed float 1.5f.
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
