/*
 * Base for commands coming from the driver: their parameters are handed in and stored through a
 * protected setter, and DoWork does nothing.
 */
namespace SecurOs.Messages.Messages.Commands
{
    using MessageCore;

    /// <summary>
    /// Илходящая команда из драйвера 
    /// </summary>
    public abstract partial class OutputCommandBase : CommandBase
    {
        public abstract CommandParamsDictionary<string, object> CommandParams { get; protected set; }

        /// <inheritdoc />
        public override void DoWork()
        {
        }
    }

}
