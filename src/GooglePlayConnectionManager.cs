/*
 * Shows an Android dialog with the outcome of a Google Play connection attempt. Prepare subscribes
 * the handler, then starts the connection.
 */
using UnityEngine;

public class GooglePlayConnectionManager
{
	private static void ActionConnectionResultReceived(GooglePlayConnectionResult result)
	{
		if (result.IsSuccess)
		{
			AndroidMessage.Create(string.Empty, "Connected");
		}
		else
		{
			AndroidMessage.Create(string.Empty, "Connection failed with code: " + result.code.ToString());
		}
	}

	public static void Prepare()
	{
		// The handler is subscribed before Connect so a result raised during Connect still reaches
		// it.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
	}
}
