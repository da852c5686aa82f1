/*
 * Logging hooks for general data and for request start, success and failure.
 */
using System;

public interface IGALogger
{
    void log (String data);

	void logStartRequest(string url);

	void logSuccessfulRequest(string url);

	void logFailedRequest(string url, string error);

}
