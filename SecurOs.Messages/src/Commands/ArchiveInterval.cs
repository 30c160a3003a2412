/*
 * Holds a serializable start and end pair; the empty constructor sets both ends to
 * DateTime.MinValue, and neither constructor checks their order.
 */
using System;
namespace SecurOs.Messages.Messages.Commands
{
	[Serializable]
	public class ArchiveInterval
	{
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public ArchiveInterval()
		{
			StartTime = DateTime.MinValue;
			EndTime = DateTime.MinValue;
		}
		public ArchiveInterval(DateTime Start, DateTime End)
		{
			StartTime = Start;
			EndTime = End;
		}
	}
}
