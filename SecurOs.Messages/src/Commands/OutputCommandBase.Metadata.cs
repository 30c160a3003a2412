/*
 * Derives driver, answer type and camera id from the parameter dictionary. When the key is absent,
 * answer type falls back to 0, which is IsCommand, and camera id falls back to an empty string.
 */
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public abstract partial class OutputCommandBase : CommandBase
	{
		public DriverType Driver
		{
			get
			{
				return CommandsHelper.GetParamValue<DriverType>(CommandParams["Driver"]);
			}
		}
		public MsgTypeAnswer TypeAnswer
		{
			get
			{
				return (MsgTypeAnswer)CommandParams.ValueOrDefault<int>("TypeAnswer");
			}
		}
		public string CameraId
		{
			get
			{
				return CommandParams.ValueOrDefault<string>("CameraId", "");
			}
		}
	}
}
