/*
 * Started service that sends locally stored attendance records that are not yet processed,
 * checking every 30 seconds. The first OnStartCommand starts the timer; later starts only log the
 * uptime. Each tick is skipped while a previous send is in progress or the device is offline.
 * Otherwise it reads the pending records and sends them one by one on a pool thread, marking each
 * as processed after success. The service stops itself on the first tick that finds no pending
 * records. isRunning is the flag shared between the timer thread and the send task.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using NLog;

namespace FalconAndroid
{
	[Service]
	class SyncAttService : Service
	{
		static readonly string TAG = "X:" + typeof(SyncAttService).Name;
		static readonly int TimerWait = 30000;
		bool isStarted;
		bool isRunning;
		DateTime startTime;
		System.Threading.Timer timer;
		private static Logger logger = LogManager.GetCurrentClassLogger();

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
			FalconFacade.Instance.CloudLogEvent("SyncAttService", null);

			if (isStarted)
			{
				TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
				FalconFacade.Instance.log(string.Format("This service was already started, it's been running for {0:c}.", runtime), logger);
			}
			else
			{
				startTime = DateTime.UtcNow;
				FalconFacade.Instance.log(string.Format("Starting the service, at {0}.", startTime), logger);
				// A due time of 0 fires the first tick at once, then every 30000 ms; startTime is
				// passed as the state and appears in the tick log.
				timer = new System.Threading.Timer(HandleTimerCallback, startTime, 0, TimerWait);
				isStarted = true;
			}
			// Sticky asks Android to recreate the service after it has been killed.
			return StartCommandResult.Sticky;
		}

		void HandleTimerCallback(object state)
		{
			TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
			FalconFacade.Instance.log(string.Format("Service has been running={0} for {1:c} (since {2}).", isRunning, runtime, state), logger);
			if (isRunning)
				return;
			if (Plugin.Connectivity.CrossConnectivity.IsSupported && !Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				FalconFacade.Instance.log("Not Connected", null);
				return;
			}
			// The count is read before the sends finish, so only a tick that finds an empty list
			// stops the service; a tick that starts 3 sends keeps it alive.
			if (getAttAndSendAsync() == 0)
			{
				this.StopSelf();
				return;
			}
		}

		private int getAttAndSendAsync()
		{
			isRunning = true;

			var listAtt = Model.MainDbModel.databaseManager.getListAttendanceNotProcessed();
			FalconFacade.Instance.log("getAttAndSend=" + listAtt.Count, logger);
			// Runs without awaiting: this method returns the count while the sends continue in the
			// background.
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					var device = Model.MainDbModel.databaseManager.GetFirstDevice();
					foreach (var att in listAtt)
					{
						var employ = Model.MainDbModel.databaseManager.GetEmploy(att.person_id);
						var res = await FalconFacade.Instance.attRecordAsync(employ, att, device, 0);
						// A null response ends this pass; that record and the rest stay
						// unprocessed for a later tick.
						if (res == null)
						{
							isRunning = false;
							return;
						}
						att.processed = "T";
						Model.MainDbModel.databaseManager.UpdateAttendance(att);
					}
				}
				catch (Exception ex)
				{
					FalconFacade.Instance.CloudLogError(ex, null);
					FalconFacade.Instance.logError(ex.Message, logger);
				}
				// Also reached after an error, so a later tick sends the remaining records.
				isRunning = false;
			});
			return listAtt.Count;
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
				FalconFacade.Instance.log(string.Format("Simple SyncAttService destroyed at {0} after running for {1:c}.", DateTime.UtcNow, runtime), logger);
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
