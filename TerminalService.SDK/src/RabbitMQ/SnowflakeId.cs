/*
 * Generates 64-bit ids from a worker id shifted to bit 53 and a counter that holds a millisecond
 * timestamp above a 12-bit sequence; the mask limits the counter to the bits below the worker id.
 * Default gives one shared instance per process, and NextId serializes its callers with a lock.
 */
using System;
using System.Threading;

namespace TerminalService.SDK.RabbitMQ
{
	public class SnowflakeId
	{
		public const long Twepoch = 1288834974657L;
		private const int WorkerIdBits = 10;
		private const int TimestampBits = 41;
		private const int SequenceBits = 12;
		private const int MaxWorkerId = 1023;
		private const long TimestampAndSequenceMask = 9007199254740991L;
		private static SnowflakeId _snowflakeId;
		private long _timestampAndSequence;
		private readonly object _lock = new object();
		private static readonly object SLock = new object();

		public SnowflakeId(long workerId)
		{
			InitTimestampAndSequence();
			if (workerId > MaxWorkerId || workerId < 0)
				throw new ArgumentException(string.Format("worker Id can't be greater than {0} or less than 0", MaxWorkerId));
			_workerId = workerId << 53;
		}

		private readonly long _workerId;

		public static SnowflakeId Default()
		{
			if (_snowflakeId != null)
				return _snowflakeId;

			lock (SLock)
			{
				if (_snowflakeId != null)
					return _snowflakeId;
				// CAP_WORKERID must parse as a long from 0 to 1023, or the constructor throws; a
				// value that cannot be parsed falls back to Util.GenerateWorkerId.
				if (!long.TryParse(Environment.GetEnvironmentVariable("CAP_WORKERID"), out var keyAsLong))
					keyAsLong = Util.GenerateWorkerId(MaxWorkerId);

				_snowflakeId = new SnowflakeId(keyAsLong);
				return _snowflakeId;
			}
		}

		public virtual long NextId()
		{
			lock (_lock)
			{
				WaitIfNecessary();
				return _workerId | (_timestampAndSequence & TimestampAndSequenceMask);
			}
		}

		private void InitTimestampAndSequence()
		{
			_timestampAndSequence = GetNewestTimestamp() << SequenceBits;
		}

		private void WaitIfNecessary()
		{
			// Increments the counter. When its timestamp part reaches the clock, as it does right
			// after start, the call sleeps 5 ms inside the lock but still returns the incremented
			// value.
			var current = ++_timestampAndSequence >> SequenceBits;
			if (current >= GetNewestTimestamp())
				Thread.Sleep(5);
		}

		private long GetNewestTimestamp()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Twepoch;
		}
	}
}
