/*
 * Kinds of device messages: state, analytic and number, valued 1 to 3.
 */
namespace SecurOs.Messages
{
    public enum DeviceMessageKind
    {
        State = 1,
        Analytic = 2,
        Number = 3,
    }
}
