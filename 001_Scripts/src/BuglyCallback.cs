/*
 * Abstract handler that subclasses implement to receive a Unity log message, its stack trace and
 * its LogType.
 */
using UnityEngine;

public abstract class BuglyCallback
{
	public abstract void OnApplicationLogCallbackHandler(string condition, string stackTrace, LogType type);
}
