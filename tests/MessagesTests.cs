/*
 * Checks the message layer both ways. A typed driver command wrapped in an InputMessage is written
 * to text by MessageHelper and parsed back into a MessageCore. A MessageCore built by hand is
 * turned into its typed command through GetOutputMessage. An unknown or incomplete command is
 * refused.
 */
using System;
using SecurOs.Messages.Messages;
using SecurOs.Messages.Messages.Commands;
using SecurOs.Messages.Messages.MessageCore;
using Xunit;

namespace SecurOs.Tests
{
    public class MessagesTests
    {
        [Fact]
        public void DriverCommandSurvivesTheWire()
        {
            var command = new ViewWindowVideoCommand
            {
                CameraIndex = 3, RegistratorIP = "127.0.0.1", LiveUrl = "rtsp://127.0.0.1:554/3",
                StreamVideoType = StreamType.Live, TypeAnswer = MsgTypeAnswer.IsAnswer
            };
            // ID 7 and a fresh Guid go into the InputMessage, but only the ID is checked after the
            // round trip through ToString and GetMessageCore.
            var text = MessageHelper.GetMessageCore(new InputMessage(7, Guid.NewGuid(), command)).ToString();

            var core = MessageHelper.GetMessageCore(text);

            Assert.Equal("ViewWindowVideo", core.CommandName);
            Assert.Equal(7u, core.ID);
            // The value is compared as a boxed int, so the parsed value must come back as an int.
            // TypeAnswer below is converted with Convert.ToInt32 first.
            Assert.Equal(3, core.CommandParams["CameraIndex"]);
            Assert.Equal("rtsp://127.0.0.1:554/3", core.CommandParams["LiveUrl"]);
            Assert.Equal((int)MsgTypeAnswer.IsAnswer, Convert.ToInt32(core.CommandParams["TypeAnswer"]));
        }

        [Fact]
        public void ClientMessageBecomesTypedCommand()
        {
            var core = new MessageCore
            {
                ID = 5, CommandName = "LiveWindowCloseInfo",
                CommandParams = new CommandParamsDictionary<string, object>
                {
                    { "CameraIndex", 2 }, { "RegistratorIP", "127.0.0.1" }, { "CoordinateX", 10.0 },
                    { "CoordinateY", 20.0 }, { "Width", 300.0 }, { "Height", 200.0 }, { "RememberWindow", true }
                }
            };

            // The hand-built core is written to text and parsed again before conversion, so the
            // typed command is read from parsed values rather than from the objects put in above.
            var message = MessageHelper.GetOutputMessage(MessageHelper.GetMessageCore(core.ToString()));

            var command = Assert.IsType<LiveWindowCloseInfoCommand>(message.Command);
            Assert.Equal(2, command.CameraIndex);
            Assert.Equal("127.0.0.1", command.RegistratorIP);
            Assert.Equal(300.0, command.Width);
            Assert.True(command.RememberWindow);
        }

        [Fact]
        public void UnknownCommandNameIsRefused()
        {
            var core = new MessageCore { CommandName = "NoSuchCommand", CommandParams = new CommandParamsDictionary<string, object>() };
            // An unknown name must fail with ArgumentException or any type derived from it.
            Assert.ThrowsAny<ArgumentException>(() => MessageHelper.GetOutputMessage(core));
            core.CommandName = "ViewWindowVideo";
            // A known name without its parameters must fail with exactly Exception, since
            // Assert.Throws does not accept derived types.
            Assert.Throws<Exception>(() => MessageHelper.GetOutputMessage(core));
        }
    }
}
