// Stand-in for the app store's billing service: every purchase request is answered unpaid and
// nothing is ever owned. Only a test may set paid.
using System.Collections.Generic;

public static class Billing
{
	private static bool paid_;
	private static readonly List<string> owned = new List<string>();

	/// Set by tests alone: purchases then go through; unset, nothing is owned.
	public static bool paid
	{
		get { return paid_; }
		set { paid_ = value; if (!value) owned.Clear(); }
	}

	/// Asks the store for the product; true when it was paid for.
	public static bool Purchase(string productId)
	{
		UnityEngine.Debug.Log("Billing: purchase " + productId + (paid ? ": paid" : ": not paid"));
		if (paid && !owned.Contains(productId)) owned.Add(productId);
		return paid;
	}

	/// The products the store reports as owned.
	public static string[] Owned() { return owned.ToArray(); }
}
