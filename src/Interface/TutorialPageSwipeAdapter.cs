/*
 * Supplies the six tutorial pages to a view pager and shares one set of decoded bitmaps among
 * them. Pages are created lazily in GetItem and kept in a list, so later calls, SetButtonText and
 * DisableButton all reach the same instances. Each page's OnClose is forwarded to the adapter's
 * own OnClose, and OnDestroyCleanup disposes the bitmaps and drops the pages.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;

namespace ActivityTracker.Interface
{
	public class TutorialPageSwipeAdapter : FragmentStatePagerAdapter
	{
        public event OnCloseEventHandler OnClose;
		public delegate void OnCloseEventHandler(object sender, EventArgs e);

		private List<ActivityTutorialPage> pages;
		private BitmapFactory.Options options;
		/// <summary>
		/// Index 0 is the icon sheet, index 1 the default page image (pages 0, 1 and 5), and
		/// indexes 2–4 the images for positions 2–4.
		/// </summary>
		private List<Bitmap> images;

		public override int Count {
			get {
				return 6;
			}
		}

		public TutorialPageSwipeAdapter(FragmentManager fm, Context context) : base (fm) {
			pages = new List<ActivityTutorialPage> ();

			images = new List<Bitmap> ();
			options = new BitmapFactory.Options();
			// Decoding at raw pixel size keeps the icon cells at the pixel offsets the pages slice
			// them from.
			options.InScaled = false;

			images.Add (Toolkit.GetIconsBitmap(context, options));
			images.Add (BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.tutorial_phone_bonjour, options));
			images.Add (BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.tutorial_in_progress_1, options));
			images.Add (BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.tutorial_in_progress_2, options));
			images.Add (BitmapFactory.DecodeResource (context.Resources, Resource.Drawable.tutorial_in_progress_3, options));
		}

        public void OnDestroyCleanup()
		{
			// Walks down from the larger of the two counts (6 pages and 5 images gives i = 5…0),
			// disposing and removing each image and removing each page, so both lists end up
			// empty.
			for (int i = Math.Max(pages.Count, images.Count) - 1; i >= 0; i--)
			{
				if (i < images.Count)
				{
					images[i].Dispose();
					images.RemoveAt(i);
				}
				if (i < pages.Count)
					pages.RemoveAt(i);
			}
		}

		public override Fragment GetItem (int position)
		{
			Toolkit.Log ("TutorialPageSwipeAdapter");
			Toolkit.Log (string.Format("pages.Count: {0}", pages.Count));

			Bundle bundle = new Bundle ();

			// A new page takes pages.Count as its index. Page indexes therefore match positions
			// only when positions are first requested in order 0, 1, 2 and so on; any later
			// request returns the stored page.
			if (position >= pages.Count) {
				ActivityTutorialPage activityPage = new ActivityTutorialPage ();
				activityPage.IconsBitmap = images [0];
				activityPage.ImageBitmap = images [1];
				activityPage.OnClose += delegate {
					OnClose(this, new EventArgs());
				};

				if (position == 2) {
					activityPage.ImageBitmap = images[2];
				} else if (position == 3) {
					activityPage.ImageBitmap = images[3];
				} else if (position == 4) {
					activityPage.ImageBitmap = images[4];
				}

				bundle.PutInt ("pageIndex", pages.Count);
				activityPage.Arguments = bundle;
				pages.Add (activityPage);
			}
			return pages [position];
		}

		public void SetButtonText(int position, string text, bool allDataReceived) {
			// The position must refer to a page that GetItem has already created.
			pages [position].SetButtonText (text, allDataReceived);
		}

		public void DisableButton (int index)
		{
			pages [index].DisableButton ();
		}
	}
}
