// A plain stand-in for the Android native plugin (Stan's Assets): Google Play sign-in never connects,
// billing answers unpaid, and Android messages are printed through Engine.Output.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Models
{
	public class Result
	{
		public bool IsSuccess;
	}
}

namespace SA.Common.Pattern
{
	public class Singleton<T> where T : new()
	{
		public static T Instance { get; } = new T();
	}
}

public class GooglePlayConnectionResult : Result
{
	public int code;
}

public class GooglePlayConnection
{
	public bool IsConnected;

	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void Connect()
	{
		// 7: NETWORK_ERROR.
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = 7 });
	}
}

public class GooglePlayerTemplate
{
	public string name;
}

public class GooglePlayManager
{
	public GooglePlayerTemplate player;
}

public class AndroidMessage
{
	public static void Create(string title, string message)
	{
		Engine.Output("AndroidMessage: " + (title + " " + message).Trim());
	}
}

public class AndroidInventory
{
	private HashSet<string> purchased = new HashSet<string>();

	public bool IsProductPurchased(string sku)
	{
		return purchased.Contains(sku);
	}

	// For tests only: no game code may call it.
	public void MarkPurchased(string sku)
	{
		purchased.Add(sku);
	}
}

public class AndroidInAppPurchaseManager
{
	public static AndroidInAppPurchaseManager Client
	{
		get { return Singleton<AndroidInAppPurchaseManager>.Instance; }
	}

	public AndroidInventory Inventory = new AndroidInventory();

	public void AddProduct(string sku)
	{
	}

	public void Connect()
	{
	}

	public void Purchase(string sku)
	{
		Engine.Output("Purchase " + sku + ": unpaid, nothing bought");
	}
}
