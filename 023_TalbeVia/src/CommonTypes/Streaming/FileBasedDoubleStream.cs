/*
 * Backs a DoubleStream with one temporary file: writes go to a FileStream that is opened lazily on
 * the first write or the first FileName access. After OnWriteComplete flushes and rewinds it,
 * reads come from the same handle starting at the first byte. The write stream can Attach an
 * existing file in place of the temp file, and the read stream can Detach the file so it outlives
 * the stream. DetachFolder closes the file for the length of a using scope and reopens it
 * afterwards. Close deletes whatever file is currently held.
 */
using System;
using System.IO;

using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Streaming
{
	public class FileBasedDoubleStream : DoubleStream
	{
		private FileStream _stream;
		private string _fileName;

		public FileBasedDoubleStream(IStreamingMonitor monitor)
			: base(monitor)
		{
		}

		public string FileName
		{
			get
			{
				EnsureFileStream();
				return _fileName;
			}
		}

		#region DoubleStream overrides
		protected override int Read(byte[] buffer, int offset, int size)
		{
			// If nothing was ever written, there is no file, and reading reports end of data.
			if (_stream == null)
				return 0;
			return _stream.Read(buffer, offset, size);
		}

		protected override void Write(byte[] buffer, int offset, int size)
		{
			EnsureFileStream();
			_stream.Write(buffer, offset, size);
		}

		protected override DoubleStream.ReadStream CreateReadStream()
		{
			return new ReadFileStream(this);
		}

		protected override DoubleStream.WriteStream CreateWriteStream()
		{
			return new WriteFileStream(this);
		}

		protected override long OnWriteComplete()
		{
			if (_stream == null)
				return 0L;
			// Flushing and rewinding to position 0 lets the following Read calls start at the
			// first written byte.
			_stream.Flush();
			_stream.Position = 0L;
			return _stream.Length;
		}

		protected override void Close()
		{
			CloseStream(true);
		}
		#endregion

		private void OpenStream(string fileName, bool create)
		{
			Monitor.CreateTempFile();
			// FileShare.None locks the file while it is held. Create truncates a fresh temp file,
			// while OpenOrCreate keeps the contents of an attached file.
			_stream = new FileStream(fileName, create ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 16384, FileOptions.None);
			_fileName = fileName;
		}

		private void EnsureFileStream()
		{
			if (_stream == null)
				OpenStream(FileUtils.GetTempFileName(), true);
		}

		private void SetFileName(string path)
		{
			// The current temp file is closed and deleted before the given path takes its place.
			CloseStream(true);
			OpenStream(path, false);
		}

		private void CloseStream(bool delete)
		{
			if (_stream != null)
			{
				_stream.Close();
				_stream = null;
				if (delete)
					TryToDelete();
				// Cleared only when a stream was open, so the next write or FileName access starts
				// a new temp file.
				_fileName = null;
			}
		}

		private void TryToDelete()
		{
			try
			{
				if (_fileName != null && File.Exists(_fileName))
					File.Delete(_fileName);
			}
			catch (Exception ex)
			{
				// Deletion failures are only logged, so closing goes on without throwing.
				log.WarnFormat("Fail to delete [{0}]: {1}", _fileName, ex);
			}
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region WriteFileStream
		class WriteFileStream : WriteStream, IFileBasedStream
		{
			public WriteFileStream(FileBasedDoubleStream doubleStream)
				: base(doubleStream)
			{
			}

			#region IFileBasedStream Members
			public void Attach(string fileName)
			{
				Parent.SetFileName(fileName);
			}

			public string Detach()
			{
				throw new NotSupportedException();
			}
			#endregion

			private FileBasedDoubleStream Parent { get { return (FileBasedDoubleStream)DoubleStream; } }

			/// <remarks>Buffered write() for file-based stream is okay - see details in <see cref="UnmanagedMultiReadStream"/>.</remarks>
			public override bool IsBuffered { get { return true; } }
		}
		#endregion

		#region ReadFileStream
		class ReadFileStream : ReadStream, IFileBasedStream
		{
			public ReadFileStream(FileBasedDoubleStream doubleStream)
				: base(doubleStream)
			{
			}

			#region IFileBasedStream Members
			public void Attach(string fileName)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Must be in scope of DoubleStream/DoubleStream.ReadStream
			/// </summary>
			public string Detach()
			{
				string fileName = Parent.FileName;
				// FileName creates an empty temp file if nothing was written, so a path is always
				// returned. Closing without deleting leaves the file on disk for the caller.
				Parent.CloseStream(false);
				return fileName;
			}
			#endregion

			private FileBasedDoubleStream Parent { get { return (FileBasedDoubleStream)DoubleStream; } }
		}
		#endregion

		#region DetachFolder
		class DetachFolder : IDisposable
		{
			private FileBasedDoubleStream _parent;
			private string _fileName;
			public DetachFolder(FileBasedDoubleStream parent)
			{
				_parent = parent;
				_fileName = _parent.FileName;
				// The file is closed but kept, so it can be used outside this stream until
				// Dispose.
				_parent.CloseStream(false);
			}

			public void Dispose()
			{
				// The file is reopened without truncation, and only if it still exists.
				if (_fileName != null && File.Exists(_fileName))
					_parent.SetFileName(_fileName);
			}
		}
		#endregion
	}
}
