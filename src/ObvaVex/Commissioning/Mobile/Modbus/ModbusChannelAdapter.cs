/*
 * Lets IStreamResource callers run over an ICommChannel by forwarding reads, writes, buffer resets
 * and disposal to it, and turns any non-OK Err into a TimeoutException. The adapter owns the
 * channel and disposes it along with itself.
 */
using ObvaVex.Communication;
using ObvaVex.Modbus.IO;
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class ModbusChannelAdapter : DisposableEntity, IStreamResource, IDisposable
	{
		private readonly ICommChannel channel;
		private int readTimeout;
		private int writeTimeout;

		public ModbusChannelAdapter(ICommChannel channel)
		{
			this.channel = channel;
		}

		public int InfiniteTimeout
		{
			get
			{
                return -1;
			}
		}

		public int ReadTimeout
		{
			get
			{
				// Reports the channel's own receive timeout.
				return channel.ReceiveTimeout;
			}
			set
			{
				readTimeout = value;
			}
		}

		public int WriteTimeout
		{
			get
			{
				return channel.SendTimeout;
			}
			set
			{
				writeTimeout = value;
			}
		}

		public void DiscardInBuffer()
		{
			channel.Reset();
		}

		public int Read(byte[] buffer, int offset, int count)
		{
            // A count of -1 is answered with zero bytes read and no channel call.
            if (count == -1)
            {
                return 0;
            }
			Err err = channel.Receive(buffer, offset, count);
			if (err != Err.OK)
			{
				throw new TimeoutException(err.ToString());
			}
			// Receive reports only an Err, so success is taken to mean the full count was read.
			return count;
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			Err err = channel.Send(buffer, offset, count);
			if (err != Err.OK)
			{
				throw new TimeoutException(err.ToString());
			}
		}

		/// <summary>
		/// The channel is disposed here, so it must not be reused after the adapter is disposed.
		/// The cast throws InvalidCastException if the channel is not IDisposable.
		/// </summary>
		protected override void OnDispose()
		{
			((IDisposable)channel).Dispose();
			base.OnDispose();
		}
	}
}
