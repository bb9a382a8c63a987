/*
 * Sets Bugly debug mode from Unity's build type, routes Bugly logs to AddLogInConsole and enables
 * its exception handler; Clear unregisters that callback.
 */
using UnityEngine;

public class AIStudentLogAdapter : DefaultLogAdapter
{
	public override void Init()
	{
		if (Debug.isDebugBuild)
		{
			BuglyAgent.ConfigDebugMode(true);
		}
		else
		{
			BuglyAgent.ConfigDebugMode(false);
		}
		BuglyAgent.RegisterLogCallback(AddLogInConsole);
		BuglyAgent.EnableExceptionHandler();
	}

	public override void Clear()
	{
		BuglyAgent.UnregisterLogCallback(AddLogInConsole);
	}
}
