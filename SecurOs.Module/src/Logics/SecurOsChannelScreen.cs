/*
 * Live channel screen that opens an RTP stream from the live URL on the rt_stream index. It always
 * reports a sufficient substream and state 0, and stops the decoder before closing the stream.
 */
using Universal.Common;
using Universal.Common.ChannelScreens;

namespace SecurOs.Module.Logics
{
	public class SecurOsChannelScreen : BaseChannelScreen
    {
        public SecurOsChannelScreen(IChannelInfo ci, int channelIndex, IDecoderAdapter decoder)
            : base(ci, channelIndex)
        {
            _decoder = decoder;
        }

        protected override bool LiveStreamStart()
        {
	        return CI.RtpStreamStart(LiveStreamInfo.Url, rt_stream);
        }

		public override bool SubStreamEnough(int left, int top, int width, int height)
        {
            return true;
        }

        protected override bool GetState(out byte state)
        {
            state = 0;
            return true;
        }

        protected override void StreamStop()
        {
            _decoder.StopDecoder(rt_stream);
            CI.RtpStreamClose(rt_stream);
        }

		readonly IDecoderAdapter _decoder;
    }
}
