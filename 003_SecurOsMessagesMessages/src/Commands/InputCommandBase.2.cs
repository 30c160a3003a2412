using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	/// <summary>
	/// Base for incoming commands. Unlike outgoing commands, its metadata lives in settable
	/// properties, not in the parameter map.
	/// </summary>
	public abstract class InputCommandBase : CommandBase
	{
		/// <summary>
		/// Read-only here; derived classes decide where the map comes from.
		/// </summary>
		public abstract CommandParamsDictionary<string, object> CommandParams { get; }
		public MsgTypeAnswer TypeAnswer { get; set; }
		public DriverType Driver { get; set; }
		public string CameraId { get; set; }
		public bool UseStringId { get; set; }
		public override void DoWork()
		{
			throw new NotImplementedException();
		}
	}
}
