using System;

namespace TerminalService.SDK.RabbitMQ
{
	internal static class Util
	{
		/// <summary>
		/// A worker id from 0 to <paramref name="maxWorkerId"/>, so that processes that set no
		/// CAP_WORKERID are unlikely to share one.
		/// </summary>
		public static long GenerateWorkerId(int maxWorkerId)
		{
			return new Random(Guid.NewGuid().GetHashCode()).Next(0, maxWorkerId + 1);
		}
	}
}
