/*
 * Base for commands sent to the driver: each subclass exposes its parameters through a read-only
 * CommandParams, and DoWork does nothing.
 */
namespace SecurOs.Messages.Messages.Commands
{
    /// <summary>
    /// входящая команда 
    /// </summary>
    public abstract partial class InputCommandBase : CommandBase
    {
        public abstract MessageCore.CommandParamsDictionary<string, object> CommandParams { get; }

        /// <inheritdoc />
        public override void DoWork()
        {
        }
    }

}
