/*
 * Holds one logging session's title, creation time used as id, file tag and target file.
 */
using System;
using QuavoNia.Core.FileSystem;

namespace QuavoNia.Core.ProcessLogging
{
	public struct ProcessLoggingSession
	{
		public string Title { get; set; }
		public DateTime SessionId { get; set; }
		public string FileTag { get; set; }
		public FileDescriptor FileDescriptor { get; set; }
	}
}
