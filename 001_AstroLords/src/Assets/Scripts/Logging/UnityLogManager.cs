/*
 * Routes game-services logging to the Unity console. The manager returns a new UnityLogger for
 * every type it is asked for. Each logger calls its message delegate only when it is about to
 * write.
 */
using System;
using UnityEngine;
using Aratog.GameServices.Logging;

namespace Assets.Scripts.Logging
{
	public class UnityLogManager : ILogManager
	{
		public ILogger GetLogger(Type type)
		{
			return new UnityLogger();
		}
	}

	public class UnityLogger : ILogger
	{
		public void Warning(Func<string> buildMessageHandler)
		{
			UnityEngine.Debug.LogWarning(buildMessageHandler());
		}

		public void Info(Func<string> buildMessageHandler)
		{
			UnityEngine.Debug.Log(buildMessageHandler());
		}

		public void Debug(Func<string> buildMessageHandler)
		{
			// Debug messages are built and written only in development builds, so release builds
			// never call the delegate.
			if(UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log(buildMessageHandler());
		}

		public void Error(Func<string> buildMessageHandler)
		{
			UnityEngine.Debug.LogError(buildMessageHandler());
		}

		public void Error(Func<string> buildMessageHandler, Exception exception)
		{
			// Only the exception goes to LogException; the message builder is not called here.
			UnityEngine.Debug.LogException(exception);
		}
	}
}
