/*
 * Keeps every log message as a UTF-8 line in a new, uniquely named temporary file and reads line
 * ranges back by scanning from the start. The constructor deletes leftover store files in the
 * shared folder and subscribes to the save-as event; Dispose deletes the file and unsubscribes.
 * Writer and readers share one FileStream. Each read flushes the writer, seeks to the start, reads
 * through a reader that leaves the stream open, then seeks to the end so that writing resumes by
 * appending.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.iLogic.Core.LogWrapper;
using Autodesk.iLogic.Core.LogWrapper.LogControlImplementation;

namespace Autodesk.iLogic.UI.Logger
{
    internal class LogWindowBackingStore : IDisposable
    {
        private readonly string _filePath;

        private FileStream _fileStream;
        private StreamWriter _streamWriter;
        private int _lineCount;

        /// <summary>
        /// Sits just under int.MaxValue bytes; once the write position reaches it, Full is set and
        /// the window stops logging.
        /// </summary>
        private const long MaximumFileSize = 0x7fffffff - 10000;

		internal LogWindowBackingStore()
		{
			string folder = Path.Combine(Path.GetTempPath(), "_iLogicLogStore");
			Directory.CreateDirectory(folder);

			DeleteOldFiles(folder);

			// A GUID string has 36 characters, so earlier store files pass the length test in
			// DeleteOldFiles.
			_filePath = Path.Combine(folder, Guid.NewGuid().ToString() + ".txt");
			_fileStream = File.Open(_filePath, FileMode.Create, FileAccess.ReadWrite);
			_streamWriter = new StreamWriter(_fileStream, EncodingWanted);

			LoggerFactory.LogControl.SaveLogAsEvent += HandleSaveLogAsEvent;
		}

		internal void LogMessage(string message)
		{
			_streamWriter.WriteLine(message);
			_lineCount++;
			if (_fileStream.Position >= MaximumFileSize)
			{
				Full = true;
			}
		}

		internal int TotalMessageCount => _lineCount;

		internal bool Full { get; private set; }

		internal void RetrieveLines(int startIndex, int endIndex, Action<string> retrieveMessage)
		{
			_streamWriter.Flush();

			int row = 0;
			_fileStream.Seek(0, SeekOrigin.Begin);
			// leaveOpen is true so disposing the reader does not close the shared stream; its
			// buffering moves the position, hence the seek to the end afterwards.
			using (StreamReader reader = new StreamReader(_fileStream, EncodingWanted, true, 4096, true))
			{
				while (reader.ReadLine() is string line)
				{
					if (row > endIndex)
					{
						break;
					}

					if (row >= startIndex)
					{
						retrieveMessage(line);
					}

					row++;
				}
			}
			_fileStream.Seek(0, SeekOrigin.End);
		}

		internal void SaveToOtherFile(string otherFile)
		{
			_streamWriter.Flush();

			using (StreamWriter copyWriter = new StreamWriter(otherFile, false, EncodingWanted))
			{
				// int.MaxValue as the end index copies every line.
				RetrieveLines(0, int.MaxValue, line => copyWriter.WriteLine(line));
			}
		}

		private void DeleteOldFiles(string folder)
		{
			foreach (string file in Directory.EnumerateFiles(folder, "*.txt", SearchOption.TopDirectoryOnly))
			{
				try
				{
					string name = Path.GetFileNameWithoutExtension(file);
					// Only names of at least 32 characters are deleted. Files that cannot be
					// deleted, such as ones still open elsewhere, are skipped.
					if (name != null && name.Length >= 32)
					{
						File.Delete(file);
					}
				}
				catch
				{
					// ignored
				}
			}
		}

		private void HandleSaveLogAsEvent(object sender, SaveLogAsEventArgs e)
		{
			SaveToOtherFile(e.SavePath);
		}

        private readonly Encoding EncodingWanted = Encoding.UTF8;

		public bool Disposed { get; private set; }

		public void Dispose()
		{
			if (_fileStream != null)
			{
				_fileStream.Dispose();
				_fileStream = null;
				File.Delete(_filePath);
			}
			LoggerFactory.LogControl.SaveLogAsEvent -= HandleSaveLogAsEvent;

			Disposed = true;
		}
	}
}
