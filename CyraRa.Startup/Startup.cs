/*
 * Creates one notifier shared by every call of the returned delegate: a string shows an alert and
 * null disposes the notifier.
 */
using CyraRa;
using System;
using System.Threading.Tasks;

public class Startup
{
	public async Task<object> Invoke(object args)
	{
		Func<object, Task<object>> notify;
		try
		{
			INotifier notifier = new Win7Notifier();
			notify = async delegate (object opts)
			{
				object reply;
				if (opts != null)
				{
					reply = await notifier.ShowNotification((string)opts);
				}
				else
				{
					notifier.Dispose();
					reply = null;
				}
				return reply;
			};
			return notify;
		}
		catch (Exception ex)
		{
			// Only the notifier's construction is guarded here, so errors inside the delegate
			// surface when it runs.
			return ex.ToString();
		}
	}
}
