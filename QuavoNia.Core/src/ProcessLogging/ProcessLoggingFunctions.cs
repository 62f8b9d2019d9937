/*
 * Writes a plain-text log for one process run, one file per session. A session is created first,
 * which names a timestamped file under the given path. Each logged message is then appended as a
 * line, optionally prefixed with the current time and the session's tag. A titled session also
 * gets a banner header before its first line.
 */
using System;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.ProcessLogging
{
    public static class ProcessLoggingFunctions
    {
	    public static ProcessLoggingSession NewProcessLoggingSession(
		    this string pathName, string fileTag, string title = "")
	    {
		    // The creation time is both the session id and, to the millisecond, part of the file
		    // name, so two sessions with one tag in the same millisecond share a file.
		    var sessionId = DateTime.Now;

		    return new ProcessLoggingSession()
		    {
			    Title = title,
			    SessionId = sessionId,
			    FileTag = fileTag,
			    FileDescriptor = FileDescriptor.NewEnsureFolderExists(
				    pathName, $"{fileTag}-{sessionId:yyyy-MM-dd-HHmmssfff}.txt")
		    };
	    }

	    public static ProcessLoggingSession LogMessage(this ProcessLoggingSession processLoggingSession,
	    	string message, bool includeTimestamp = false, bool includeFileTag = false)
	    {
		    // The header is written only while the file is still absent, so it appears once per
		    // file; an untitled session gets none.
		    if (processLoggingSession.Title.IsNotNullOrWhiteSpace()
		        && processLoggingSession.FileDescriptor.AbsoluteFilename.FileNotExists())
		    {
			    AppendText(processLoggingSession, $"********************************************************************************");
			    AppendText(processLoggingSession, $"Process log for: {processLoggingSession.Title}");			    
			    AppendText(processLoggingSession, $"********************************************************************************");
		    }

		    var timestamp = includeTimestamp ? $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] " : "";
		    
		    var fileTag = includeFileTag ? $"[{processLoggingSession.FileTag}] " : "";
		    
		    return 
			    processLoggingSession.AppendText($"{timestamp}{fileTag}{message}");
	    }

	    private static ProcessLoggingSession AppendText(
	    	this ProcessLoggingSession processLoggingSession, string message)
	    {
		    $"{message}\r\n".AppendTextToFile(processLoggingSession.FileDescriptor.AbsoluteFilename);
		    return processLoggingSession;
	    }

	}
}
