using System;

/// <summary>
/// A listener of SystemNotifier: the notification code (a SystemConstants value or a
/// SystemNotification/SystemNotificationType member), a sub-code and the arguments.
/// </summary>
public interface ISystemNotifyReceiver
{
	void OnSystemNotification(uint notification, uint subnotification, EventArgs args);
}
