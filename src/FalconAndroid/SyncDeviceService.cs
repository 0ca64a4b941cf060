/*
 * Started service that drives a device sync object on a two-minute timer and shows the connection
 * state in a notification. The first OnStartCommand creates the SyncDeviceThread and starts the
 * timer. Each tick is skipped while a sync run is in progress. If the device is offline, the tick
 * posts a red not-connected notification and marks the link as down. Otherwise getAndSendAsync
 * runs processInfoFacade until it returns SUCCESS, turning each result into notification fields.
 * Once connected, every tick starts mDeviceSync.Run on a pool thread. The fields mBackColor,
 * mText, mDescText, mNotificationIcon and m_strText are shared state: each caller sets them and
 * then calls SendNotification.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using NLog;

namespace FalconAndroid
{
	[Service]
	class SyncDeviceService : Service
	{
		private const string CHANNEL_ID = "SyncDeviceService";
		static readonly string TAG = "X:" + typeof(SyncDeviceService).Name;
		/// <summary>
		/// Tick period in milliseconds: 120000 is two minutes.
		/// </summary>
		static readonly int TimerWait = 120000;
		bool isStarted = false;
		bool isRunning = false;
		/// <summary>
		/// False until processInfoFacade returns SUCCESS, and set false again by any offline tick,
		/// so the next online tick repeats the handshake.
		/// </summary>
		bool isConnected = false;
		DateTime startTime;
		System.Threading.Timer timer;
		private static Logger logger = LogManager.GetCurrentClassLogger();
		private ComunicationProtocol.SyncDeviceThread mDeviceSync;
		private Color mBackColor;
		private int mText;
		private int mDescText;
		private int mNotificationIcon;
		/// <summary>
		/// When set, used as the notification title in place of mText; SendNotification resets it
		/// to null after one use.
		/// </summary>
		private string m_strText;

		public override void OnCreate()
		{
			base.OnCreate();
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			FalconFacade.configLog();
			FalconFacade.Instance.CloudLogEvent(CHANNEL_ID, null);
			if (isStarted)
			{
				TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
				FalconFacade.Instance.log(string.Format("This service was already started, it's been running for {0:c}.", runtime), logger);
			}
			else
			{
				startTime = DateTime.UtcNow;
				FalconFacade.Instance.log(string.Format("Starting the service, at {0}.", startTime), logger);
				// The device object is created before the timer is scheduled with due time 0, so
				// the first tick finds it.
				getDeviceSync();
				timer = new System.Threading.Timer(HandleTimerCallback, startTime, 0, TimerWait);
				isStarted = true;
			}
			// Sticky asks Android to recreate the service after it has been killed.
			return StartCommandResult.Sticky;
		}

		void getDeviceSync()
		{
			try
			{
				mDeviceSync = new ComunicationProtocol.SyncDeviceThread();
			}
			catch (Exception ex)
			{
				FalconFacade.Instance.CloudLogError(ex, null);
				FalconFacade.Instance.logError(ex.Message, logger);
			}
		}

		private void SendNotification(NotificationImportance importance = NotificationImportance.Max)
		{
			var strText = m_strText ?? Resources.GetString(mText);
			// Below API level 26 the notification is posted without a channel; from 26 on the
			// channel is created first and the builder names it.
			if ((int)Build.VERSION.SdkInt < 26)
			{
				Intent intent = new Intent(this, typeof(MainActivity));
				intent.AddFlags(ActivityFlags.ClearTop);
				// Tapping opens MainActivity with ClearTop, and the OneShot intent can be used
				// only once.
				PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
				Notification.Builder builder = new Notification.Builder(this)
					.SetContentTitle(strText)
					.SetSmallIcon(mNotificationIcon)
					.SetContentText(Resources.GetString(mDescText))
					.SetAutoCancel(true)
					.SetContentIntent(pendingIntent)
					.SetColor((int)mBackColor);
				var notificationManager = NotificationManager.FromContext(this);
				// Every notification here uses id 0, so each one replaces the previous one instead
				// of stacking.
				notificationManager.Notify(0, builder.Build());
			}
			else
			{
				Intent intent = new Intent(this, typeof(MainActivity));
				intent.AddFlags(ActivityFlags.ClearTop);
				PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
				Notification.Builder builder = new Notification.Builder(this)
					.SetContentTitle(strText)
					.SetSmallIcon(mNotificationIcon)
					.SetContentText(Resources.GetString(mDescText))
					.SetAutoCancel(true)
					.SetContentIntent(pendingIntent)
					.SetChannelId(CHANNEL_ID)
					.SetColor((int)mBackColor);
				if ((int)Build.VERSION.SdkInt >= 26)
				{
					NotificationChannel notificationChannel = new NotificationChannel(CHANNEL_ID, "FC Notifications", importance)
					{
						Description = "QuateNex Messages appear in this channel"
					};
					NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
					// Creating a channel whose id already exists is allowed, so this call can
					// repeat on every notification.
					notificationManager.CreateNotificationChannel(notificationChannel);
					notificationManager.Notify(0, builder.Build());

				}
			}
			m_strText = null;
		}

		void UpdateNotification(string content)
		{
		}

		/// <summary>
		/// Cancels every notification of the app, then posts a green one with the app name and an
		/// ok text, so a status notification stays visible; this overrides the blue color set in
		/// the SUCCESS case.
		/// </summary>
		void removeNotification()
		{
			NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
			notificationManager.CancelAll();
			mBackColor = Color.Green;
			mText = Resource.String.app_name;
			mNotificationIcon = Resource.Drawable.fclouddev25;
			mDescText = Resource.String.ok;
			SendNotification();
		}


		//works with API < 26
		private Notification GetNotification(string content, PendingIntent intent)
		{
			// Builds a not-connected notification with the given text and returns it without
			// posting it.
			return new Notification.Builder(this)
				.SetContentTitle(Resources.GetString(Resource.String.not_connected))
				.SetContentText(content)
				.SetSmallIcon(Resource.Drawable.ic_fonts)
				.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.FalconApp))
				.SetContentIntent(intent)
				.Build();
		}

		/// <summary>
		/// When the app's task is removed, an alarm 100 ms later fires a OneShot pending intent
		/// that starts this service again.
		/// </summary>
		public override void OnTaskRemoved(Intent rootIntent)
		{
			try
			{
				Intent restartServiceIntent = new Intent(this.ApplicationContext, this.Class);
				restartServiceIntent.SetPackage(PackageName);

				PendingIntent restartServicePendingIntent = PendingIntent.GetService(this.ApplicationContext, 1, restartServiceIntent, PendingIntentFlags.OneShot);
				AlarmManager alarmService = (AlarmManager)this.ApplicationContext.GetSystemService(Context.AlarmService);
				alarmService.Set(Android.App.AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + 100, restartServicePendingIntent);
			}
			catch (Exception ex)
			{
				FalconFacade.Instance.CloudLogError(ex, null);
				FalconFacade.Instance.logError(ex.Message, logger);
			}
		}

		void HandleTimerCallback(object state)
		{
			TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
			FalconFacade.Instance.log(string.Format("Service has been Running={0} for {1:c} (since {2}).", isRunning, runtime, state), logger);
			if (isRunning)
				return;
			if (Plugin.Connectivity.CrossConnectivity.IsSupported && !Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				// Marking the link as down makes the next online tick run the handshake again.
				FalconFacade.Instance.log("Not Connected", logger);
				isConnected = false;
				mBackColor = Color.Red;
				mNotificationIcon = Resource.Drawable.ic_fonts;
				mText = Resource.String.not_connected;
				mDescText = Resource.String.not_connected_described;
				SendNotification();
			}
			else
			{
				try
				{
					// A NullReferenceException, for example when the earlier creation of
					// mDeviceSync failed and left it null, recreates the sync object so that the
					// next tick can retry.
					getAndSendAsync();
				} catch (NullReferenceException ex)
				{
					FalconFacade.Instance.CloudLogError(ex, null);
					FalconFacade.Instance.logError(ex.Message, logger);
					getDeviceSync();
				}
			}
		}

		private void getAndSendAsync()
		{
			if (!isConnected)
			{
				var ret = mDeviceSync.processInfoFacade();
				FalconFacade.Instance.log("processInfo : ret=" + ret, logger);
				// The result is a string compared against the Command constants: TASK_ERROR keeps
				// the current notification; the two error codes post red notifications with
				// different descriptions; any other text becomes the title itself through
				// m_strText.
				switch (ret)
				{
					case ComunicationProtocol.Command.TASK_ERROR:
						break;
					case ComunicationProtocol.Command.CONFIGURATION_ERROR:
						mBackColor = Color.Red;
						mText = Resource.String.not_connected;
						mDescText = Resource.String.msg_eth_error;
						mNotificationIcon = Resource.Drawable.ic_fonts;
						SendNotification();
						break;
					case ComunicationProtocol.Command.ACCESS_ERROR:
						mBackColor = Color.Red;
						mText = Resource.String.not_connected;
						mDescText = Resource.String.not_connected_described;
						mNotificationIcon = Resource.Drawable.ic_fonts;
						SendNotification();
						break;
					case ComunicationProtocol.Command.SUCCESS:
						mBackColor = Color.Blue;
						mText = Resource.String.app_name;
						mNotificationIcon = Resource.Drawable.fclouddev25;
						isConnected = true;
						removeNotification();
						break;
					default:
						mBackColor = Color.Red;
						m_strText = ret;
						mDescText = Resource.String.msg_eth_error;
						mNotificationIcon = Resource.Drawable.ic_fonts;
						SendNotification();
						break;
				}
			}
			if (isConnected)
			{
				// Set before the task starts, so ticks that arrive during a long run return early;
				// it is cleared after Run, whether Run throws or not.
				isRunning = true;
				System.Threading.Tasks.Task.Run(() =>
				{
					try
					{
						mDeviceSync.Run();
					}
					catch (Exception ex)
					{
						FalconFacade.Instance.CloudLogError(ex, null);
						FalconFacade.Instance.logError(ex.Message, logger);
					}
					isRunning = false;
				});
			}
		}

		public override void OnDestroy()
		{
			try {
				// Disposing the timer stops further ticks; any exception during shutdown is logged
				// rather than thrown.
				timer.Dispose();
				timer = null;
				isStarted = false;
				TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
				FalconFacade.Instance.log(string.Format("Simple SyncDeviceService destroyed at {0} after running for {1:c}.", DateTime.UtcNow, runtime), logger);
				base.OnDestroy();
			}
			catch (Exception ex)
			{
				FalconFacade.Instance.CloudLogError(ex, null);
				FalconFacade.Instance.logError(ex.Message, logger);
			}
		}
	}
}
