/*
 * Base class for a search-filtered list shown in pages of 10 items; subclasses supply the row
 * count through GetCount and the page adapter through CreateAdapter. OnCreate wires three triggers
 * into RefreshListAtt: key presses in the search box, pull-to-refresh, and horizontal flings on
 * the list. The page index is kept in current_page. RefreshListAtt recounts on every call and
 * restarts from page 0 whenever the total changes. Touches on the list go to a GestureDetector
 * that calls back into this object, and OnFling turns a swipe into the next or previous page.
 */
using FalconApplication;
using System;
using Android.App;
using Android.Content;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using NLog;

namespace FalconAndroid
{
	public abstract class SwipeGestureSearchList<T> : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
	{
		protected Android.App.Activity activity;
		private SwipeRefreshLayout swipeRefreshLayout;
		private ListView employListView;
		private EditText etSearchEmployee;
		/// <summary>
		/// Last count returned by GetCount; a change in this value is what resets paging.
		/// </summary>
		private int TOTAL_LIST_ITEMS = 0;
		private const int NUM_ITEMS_PAGE = 10;
		private int pageCount = 0;
		private int current_page = 0;

		protected abstract BaseAdapter<T> CreateAdapter(int start, int num_items, int page, int pageCount, string search);

		protected abstract int GetCount(string search);

		public void OnCreate(Activity activity, SwipeRefreshLayout swipeRefreshLayout, ListView employListView, EditText etSearchEmployee)
		{
			this.activity = activity;
			this.swipeRefreshLayout = swipeRefreshLayout;
			this.employListView = employListView;
			this.etSearchEmployee = etSearchEmployee;

			if (etSearchEmployee != null)
			{
				etSearchEmployee.KeyPress += (object sender, View.KeyEventArgs e) =>
				{
					// Every key press reloads the current page with the box's text; Handled stays
					// false so the key still reaches the EditText.
					RefreshListAtt(current_page);
					e.Handled = false;
				};
			}

			// First load; pageCount is still 0, so the page resets to 0 and the count branch
			// computes pageCount.
			RefreshListAtt();
			swipeRefreshLayout.SetProgressBackgroundColorSchemeResource(Android.Resource.Color.HoloBlueDark);
			int[] colors = {
					Android.Resource.Color.HoloBlueBright, Android.Resource.Color.HoloBlueDark,
					Android.Resource.Color.HoloGreenLight, Android.Resource.Color.HoloRedLight };
			swipeRefreshLayout.SetColorSchemeResources(colors);
			swipeRefreshLayout.Refresh += (object sender, EventArgs e) =>
			{
				// Pull-to-refresh advances a page, wrapping to 0 after the last; the spinner is
				// turned off right away because the reload above is synchronous.
				RefreshListAtt(++current_page);
				swipeRefreshLayout.Refreshing = false;
			};

			// This object is the detector's listener, so flings on the list arrive in OnFling
			// below.
			gestureDetector = new GestureDetector(this.activity, this);
			employListView.SetOnTouchListener(this);
		}

		private string getTextToSearch()
		{
			if (etSearchEmployee != null)
			{
				return etSearchEmployee.Text;
			}
			return null;
		}

		private void RefreshListAtt(int page = 0)
		{
			try
			{
				// Out-of-range pages wrap to 0: with pageCount 3, a left swipe from page 2 asks
				// for 3 and gets 0; a right swipe from 0 asks for -1 and gets 0.
				if (page < 0 || page >= pageCount)
				{
					page = 0;
					current_page = page;
				}

				int count = GetCount(getTextToSearch());
				// Example: 25 items give 25/10 = 2 plus 1 for the remainder, so 3 pages; with 0
				// items TOTAL_LIST_ITEMS stays 0 and this branch runs on every call.
				if (TOTAL_LIST_ITEMS == 0 || count != TOTAL_LIST_ITEMS)
				{
					// current_page is reset too, so the next swipe steps from page 0.
					page = 0;
					current_page = page;
					TOTAL_LIST_ITEMS = count;
					int mod = (TOTAL_LIST_ITEMS % NUM_ITEMS_PAGE) == 0 ? 0 : 1;
					pageCount = TOTAL_LIST_ITEMS / NUM_ITEMS_PAGE + mod;
				}

				// Page 2 starts at item 20.
				int start = page * NUM_ITEMS_PAGE;
				employListView.Adapter = CreateAdapter(start, NUM_ITEMS_PAGE, page, pageCount, getTextToSearch());
			}
			catch (Exception ex)
			{
				// On failure the previous adapter stays in place.
				FalconFacade.Instance.CloudLogError(ex, null);
				FalconFacade.Instance.logError(ex.Message, logger);
			}
		}

		/// <summary>
		/// Returns false so the list itself still gets the down event and can scroll and take item
		/// clicks; the detector sees the rest of the gesture and still delivers OnFling.
		/// </summary>
		public override bool OnDown(MotionEvent e)
		{
			return false;
		}

		private const int SWIPE_DISTANCE_THRESHOLD = 100;
		private const int SWIPE_VELOCITY_THRESHOLD = 100;

		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			float distanceX = e2.GetX() - e1.GetX();
			float distanceY = e2.GetY() - e1.GetY();
			// A fling counts only if it is more horizontal than vertical, covers more than 100
			// pixels and moves faster than 100 pixels per second; a rightward swipe goes back a
			// page and a leftward one goes forward.
			if (Math.Abs(distanceX) > Math.Abs(distanceY) && Math.Abs(distanceX) > SWIPE_DISTANCE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
			{
				if (distanceX > 0)
					OnSwipeRight();
				else
					OnSwipeLeft();
				return true;
			}
			return false;
		}

		private void OnSwipeLeft()
		{
			RefreshListAtt(++current_page);
		}

		private void OnSwipeRight()
		{
			RefreshListAtt(--current_page);
		}

		public override void OnLongPress(MotionEvent e)
		{
		}

		public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			return false;
		}

		public override void OnShowPress(MotionEvent e)
		{
		}
		public override bool OnSingleTapUp(MotionEvent e)
		{
			return false;
		}

		//Gestures
		private static Logger logger = LogManager.GetCurrentClassLogger();
		private GestureDetector gestureDetector;

		public bool OnTouch(View v, MotionEvent e)
		{
			return gestureDetector.OnTouchEvent(e);
		}

		/// <summary>
		/// Feeds the detector but always returns false, so the event is never reported as consumed.
		/// </summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			gestureDetector.OnTouchEvent(e);
			return false;
		}

	}
}
