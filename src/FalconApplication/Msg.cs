/*
 * Shows short on-screen messages as toasts, either plain text or a custom layout with an optional
 * image. Each shown text is mirrored to the facade log, prefixed with the calling activity's class
 * name. Both send methods share one static toast reference, so a new message cancels the one still
 * showing.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using NLog;

namespace FalconApplication
{
	class Msg
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private static Toast toastMessage = null;

		public static void Send(Activity context, string text, ToastLength duration, Logger loggerParam = null)
		{
			if (toastMessage != null)
			{
				toastMessage.Cancel();
			}
			// A null text still cancels the previous toast but shows and logs nothing.
			if (text == null)
			{
				return;
			}
			toastMessage = Toast.MakeText(context, text, duration);
			toastMessage.Show();
			FalconFacade.Instance.log(context.GetType().Name + " " + text, loggerParam);
		}

		public static void SendImage(Activity activity, string text, ToastLength duration, int? myDrawable = null,Logger loggerParam = null)
		{
			if (toastMessage != null)
			{
				toastMessage.Cancel();
			}
			if (text == null)
			{
				return;
			}

			View layout = activity.LayoutInflater.Inflate(Resource.Layout.custom_toast,null);

			ImageView toastImage = layout.FindViewById<ImageView>(Resource.Id.image);
			TextView toast_text = layout.FindViewById<TextView>(Resource.Id.text);

			// Without a drawable, the image view keeps whatever the layout defines.
			if(myDrawable != null)
			{
				toastImage.SetImageResource(myDrawable.Value);
			}
			toast_text.Text = text;
			toastMessage = new Toast(activity.ApplicationContext);
			toastMessage.Duration = ToastLength.Short;
			toastMessage.View = layout;
			toastMessage.Show();

			FalconFacade.Instance.log(activity.GetType().Name + " " + text, loggerParam);
		}

		internal static void Clear()
		{
			// Cancels without clearing the reference, so the next send cancels the same toast once
			// more.
			if (toastMessage != null)
			{
				toastMessage.Cancel();
			}
		}
	}
}
