/*
 * Gives input commands settable answer-type, driver, camera id and string-id members, stored
 * directly rather than read from a parameter dictionary.
 */
using System;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public abstract partial class InputCommandBase : CommandBase
	{
		public MsgTypeAnswer TypeAnswer { get; set; }
		public DriverType Driver { get; set; }
		public string CameraId { get; set; }
		public bool UseStringId { get; set; }
	}
}
