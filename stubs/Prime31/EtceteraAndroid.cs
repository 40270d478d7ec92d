// Stands in for Prime31's Etcetera Android plugin (a device's services; not rebuilt).
// Local notifications, the e-mail composer and the review prompt are logged with Debug.Log and kept
// in EtceteraStandIn's lists for tests to read; nothing is shown or sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
		{
			int code = requestCode >= 0 ? requestCode : EtceteraStandIn.NextRequestCode();
			EtceteraStandIn.Notifications.Add(new EtceteraStandIn.Notification(secondsFromNow));
			Debug.Log("[Etcetera stand-in] notification " + code + " scheduled in " + secondsFromNow + " s: " + title + " / " + subtitle);
			return code;
		}

		public static void checkForNotifications()
		{
			Debug.Log("[Etcetera stand-in] checkForNotifications");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			EtceteraStandIn.Emails.Add(new EtceteraStandIn.Email(toAddress, subject));
			Debug.Log("[Etcetera stand-in] e-mail composer to " + toAddress + ": " + subject);
		}

		public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
		{
			EtceteraStandIn.ReviewPrompts.Add(new EtceteraStandIn.ReviewPrompt());
			Debug.Log("[Etcetera stand-in] review prompt: " + title);
		}
	}

	public static class EtceteraAndroidManager
	{
#pragma warning disable 67, 414 // nobody answers the review prompt here
		public static event Action askForReviewDontAskAgainEvent;
		public static event Action askForReviewRemindMeLaterEvent;
		public static event Action askForReviewWillOpenMarketEvent;
#pragma warning restore 67, 414

		static EtceteraAndroidManager()
		{
			// A reset drops every object without callbacks, so their handlers are dropped here too.
			Host.Resetting += () =>
			{
				askForReviewDontAskAgainEvent = null;
				askForReviewRemindMeLaterEvent = null;
				askForReviewWillOpenMarketEvent = null;
			};
		}
	}

	/// <summary>The device stand-in's own API for tests: what the game asked of the device.</summary>
	public static class EtceteraStandIn
	{
		public sealed record Notification(long SecondsFromNow);
		public sealed record Email(string ToAddress, string Subject);
		public sealed record ReviewPrompt;

		public static readonly List<Notification> Notifications = new List<Notification>();
		public static readonly List<Email> Emails = new List<Email>();
		public static readonly List<ReviewPrompt> ReviewPrompts = new List<ReviewPrompt>();

		static int lastRequestCode;

		static EtceteraStandIn()
		{
			Host.Resetting += () =>
			{
				Notifications.Clear();
				Emails.Clear();
				ReviewPrompts.Clear();
				lastRequestCode = 0;
			};
		}

		internal static int NextRequestCode()
		{
			return ++lastRequestCode;
		}
	}
}
