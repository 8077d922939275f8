/*
 * Presents a device file as a read-only, seekable stream backed by a local temp file. A background
 * thread fills that temp file while callers read from it. Read, Seek and the Position setter wait
 * on the stream's monitor until enough bytes have arrived or the copy thread has finished. The
 * native progress callback and the end of the thread both pulse that monitor. Dispose raises the
 * cancel flag, which the callback turns into a cancel return code, then waits for the thread
 * before deleting the temp file.
 */
using System;
using System.IO;
using System.Threading;

namespace Solbenex.Components.Device
{
	internal class NokiaStream : Stream
	{
		private NokiaFile mFile;
		private string mTmpFilePath;
		private FileStream mReadStream;
		private bool mCancelled = false;
		private bool mThreadIsDone = false;
		private Exception mError;
		private Connectivity.FSCallBack mFileSystemDelegate;
		private Thread mThread;

		public NokiaStream(NokiaFile file)
		{
			mFile = file;
			mTmpFilePath = Path.GetTempFileName();
			// FileShare.ReadWrite lets the copy write into the temp file while this handle is open
			// for reading.
			mReadStream = new FileStream(mTmpFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

			// Start the copy
			mFileSystemDelegate = new Connectivity.FSCallBack(FileSystemCallBack);
			mThread = new Thread(new ThreadStart(ThreadProc));
			mThread.IsBackground = true;
			mThread.Start();
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override bool CanTimeout
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			// Reports the device file's full size, not the number of bytes copied so far.
			get { return (long)mFile.Size; }
		}

		public override long Position
		{
			get
			{
				return mReadStream.Position;
			}
			set
			{
				lock (this)
				{
					// Blocks only for targets below the file size. With size 1000 and 200 bytes
					// copied, setting 500 waits, while setting 1500 returns at once.
					while (mReadStream.Length < value && value < (long)(mFile.Size) && !mThreadIsDone)
						Monitor.Wait(this);

					mReadStream.Position = value;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Cancel copy thread
			mCancelled = true;
			// Waiting for the thread ensures the copy has stopped touching the temp file before it
			// is closed and deleted.
			mThread.Join();

			mReadStream.Close();
			File.Delete(mTmpFilePath);
			base.Dispose(disposing);
		}

		public override void Flush()
		{ }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int bytesRead;

			lock (this)
			{
				// Waits while there are no unread bytes. The thread finishing ends the wait even
				// if the file is short.
				while (mReadStream.Position >= mReadStream.Length && !mThreadIsDone)
					Monitor.Wait(this);

				// A copy error surfaces only after every byte already copied has been read.
				if (mError != null && mReadStream.Position >= mReadStream.Length)
					throw new IOException("The copy from the device failed.", mError);
			}

			bytesRead = 0;
			try
			{
				// Any exception from the underlying read is swallowed, and Read then returns 0.
				bytesRead = mReadStream.Read(buffer, offset, count);
			}
			catch { }

			return bytesRead;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long seek = offset;

			switch (origin)
			{
				case SeekOrigin.Begin:
					seek = offset;
					break;

				case SeekOrigin.Current:
					seek = this.Position + offset;
					break;

				case SeekOrigin.End:
					seek = this.Length + offset;
					break;

				default:
					// An unrecognized origin returns -1 and leaves the position where it was.
					return -1;
			}

			lock (this)
			{
				while (mReadStream.Length < seek && seek < (long)(mFile.Size) && !mThreadIsDone)
					Monitor.Wait(this);

				mReadStream.Position = seek;
			}
			return mReadStream.Position;
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		// Copy file in a thread
		private void ThreadProc()
		{
			try
			{
				using (ConaFileSystemOpener fsOpener = ((NokiaDevice)mFile.Storage.Device).OpenFileSystem())
				{

					// The callback is registered with 0 before the copy and unregistered with 1
					// after it, so progress pulses only happen during the copy.
					if (Connectivity.CONARegisterFSNotifyCallback(fsOpener.Handle, 0u, mFileSystemDelegate) == 0)
					{
						// A failure is recorded only when the copy was not cancelled, so disposing
						// does not leave an error behind.
						if (Connectivity.CONACopyFile(fsOpener.Handle, 18u,
												  mFile.Name, mFile.Parent.ConaPath, mTmpFilePath) != 0 && !mCancelled)
							mError = new IOException("The copy from the device failed.");

						Connectivity.CONARegisterFSNotifyCallback(fsOpener.Handle, 1u, mFileSystemDelegate);
					}

				}
			}
			catch (Exception e)
			{ mError = e; }
			finally
			{
				// Running in finally guarantees that waiting readers see the done flag even when
				// the copy throws.
				lock (this)
				{
					mThreadIsDone = true;
					Monitor.Pulse(this);
				}
			}
		}

		// Wake up waiting readers and return the cancel code when cancelled
		private uint FileSystemCallBack(int dwOperation, int dwStatus, int dwTransferredBytes, int dwAllBytes)
		{
			uint retVal = 0;
			// Returning this code while cancelled tells the native copy to stop.
			if (mCancelled)
				retVal = 0x80040520;

			lock (this)
			{
				Monitor.Pulse(this);
			}

			return retVal;
		}
	}
}
