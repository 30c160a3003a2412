/*
 * Tracks archive playback time by adding the wall-clock time elapsed since a reference moment to a
 * start time. When that position leaves the known recorded intervals, it jumps the start time to
 * the next interval. PositionCompute shares its reference time and flags with
 * OnStartArchiveInPolyscreen, which re-arms the first-frame reset. Pause, resume and stream start
 * are passed on as RTP calls to the archive channel's real-time channel.
 */
using System;
using Universal.BaseTypes.Common;
using Universal.BaseTypes.Enums;
using Universal.Common;
using Universal.Common.ChannelScreens;

namespace SecurOs.Module.Logics
{
	public class SecurOsArchiveAgent : IDriverArchiveAgent
	{
		/// <summary>
		/// The result is startTime plus the time elapsed since the reference: with startTime
		/// 10:00:00 and the reference set 5 s ago, it returns 10:00:05.
		/// </summary>
		public DateTime PositionCompute(IRenderControl render, long dtFrame, DateTime currentPosition, ref DateTime startTime)
		{
			if (_firstFrame)
			{
				// The reference is set again on the first frame, so elapsed time counts from that
				// frame rather than from the start call.
				_dtArchiveDuration = DateTime.Now;
				_firstFrame = false;
			}

			DateTime checkPos = startTime.Add(DateTime.Now.Subtract(_dtArchiveDuration));

			if (!render.ArchChannel.TimeIntearvals.Contains(checkPos.Subtract(TimeSpan.FromMilliseconds(500))))
			{
				// Intervals are reloaded only when the day has none and more than 2 s have passed
				// since the last reload; the timestamp starts at construction, so no reload
				// happens in the first 2 s.
				if (!render.ArchChannel.TimeIntearvals.HaveIntervalsForDay(checkPos) &&
				    (DateTime.UtcNow.Subtract(_lastIntervalUpdated).TotalSeconds > 2))
				{
					render.ArchChannel.UpdateTimeIntervals(checkPos);
					_lastIntervalUpdated = DateTime.UtcNow;
				}

				// Only the first miss in a row re-anchors to currentPosition; the flag clears once
				// the position is inside an interval again.
				if (!_newIntervalFlag)
				{
					_dtArchiveDuration = DateTime.Now;
					startTime = currentPosition;
					_newIntervalFlag = true;
				}

				var nextInt = render.ArchChannel.TimeIntearvals.NextInterval(checkPos);
				// With no later interval, startTime keeps its anchored value and playback time
				// keeps running from it.
				if (nextInt != null)
				{
					startTime = nextInt.StartTime;
				}
			}
			else
			{
				_newIntervalFlag = false;
			}

			return startTime.Add(DateTime.Now.Subtract(_dtArchiveDuration));
		}

		public void OnStartArchiveInPolyscreen(IRenderControl render)
		{
			_firstFrame = true;
			_dtArchiveDuration = DateTime.Now;
		}

		public void OnStartArchive(IRenderControl render, DateTime start, bool streamRestart)
		{
			if (render?.ArchChannel == null)
				return;

			render.ArchChannel.UpdateTimeIntervals(start);

			if (streamRestart)
				render.ArchChannel.QueryArchiveStreamRestart(start);
		}

		public void OnStartingMultyReaders(IRenderControl render, DateTime dtStart, bool sequal)
		{
		}

		public void OnRestartPlay(IRenderControl render, int ip)
		{
		}

		public void OnPause(IRenderControl render)
		{
			try
			{
				render.ArchChannel.RealTimeChannel.CI.RtpStreamPause(render.ArchChannel.stream_inx);
			}
			catch (Exception)
			{
			}
		}

		public void OnPauseResume(IRenderControl render)
		{
			try
			{
				render.ArchChannel.RealTimeChannel.CI.RtpStreamPlay(render.ArchChannel.stream_inx);
			}
			catch (Exception)
			{
			}
		}

		public void OnSetSpeed(IRenderControl render, double speed)
		{
		}

		public void OnSlower(IRenderControl render, double speed)
		{
		}

		public void OnFaster(IRenderControl render, double speed)
		{
		}

		public bool UseTuneMulyReaderOnRun => false;

		public bool CheckArchiveReaderConnected(ArhiveChannelScreen archChs)
		{
			return true;
		}

		public int NewArchiveStreamIndex(ArhiveChannelScreen archChs, int channelInx)
		{
			return channelInx;
		}


		public bool ArchiveStreamStart(ArhiveChannelScreen archChs, int streamInx, int channelInx)
        {
	        return archChs.RealTimeChannel.CI.RtpStreamStart(archChs.ArchiveStreamInfo.Url, streamInx);
        }
		

		public void OnClosedWindow(IRenderControl render, ICamera camera)
		{
		}

		public void OnStopArchive(IRenderControl render)
		{
		}

		public void DoStopDecoder(int streamInx, IRenderControl render)
		{
		}

		private bool _firstFrame;
		private DateTime _dtArchiveDuration;
		private DateTime _lastIntervalUpdated = DateTime.UtcNow;
		private bool _newIntervalFlag;
    }
}
