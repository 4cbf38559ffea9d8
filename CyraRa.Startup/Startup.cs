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
		Func<object, Task<object>> result;
		try
		{
			INotifier notifier = new Win7Notifier();
			result = async delegate (object opts)
			{
				object result2;
				if (opts != null)
				{
					bool flag = await notifier.ShowNotification((string)opts);
					result2 = flag;
				}
				else
				{
					notifier.Dispose();
					result2 = null;
				}
				return result2;
			};
			return result;
		}
		catch (Exception ex)
		{
			// Only the notifier's construction is guarded here, so errors inside the delegate
			// surface when it runs.
			return ex.ToString();
		}
	}
}
