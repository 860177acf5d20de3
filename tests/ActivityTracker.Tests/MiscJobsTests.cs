/*
 * Drives the app through the Pro purchase and restore flows, the rating request, the tutorial, the
 * About screen and the drawer menu. Results are read from screen dumps, stored preferences and the
 * implicit intents the device records. The rating tests share one data folder across launches:
 * NineLaunchesOver130Percent runs the first nine, and ADayLater rewrites the stored LastEventDate
 * to yesterday between them. The billing test marks a product owned on the shared billing instance
 * and disposes of that instance afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using Android.Host;
using Android.Preferences;
using Plugin.InAppBilling;

namespace ActivityTracker.Tests
{
    /// <summary>Jobs 14 to 18: purchase / restore Pro, review request, tutorial, about, drawer menu.</summary>
    public class MiscJobsTests
    {
        [Fact]
        public void AFreeUserGetsTheAdAreaWhosePurchaseIsCancelledAndRestoreFindsNothing()
        {
            Device device = TestDevice.StartOnMain();
            // A free user's main screen draws a placeholder in the ad area.
            Assert.Contains("buttonAdRemove PlaceholderAd drawn \"Advertisement\"", device.Screen());

            device.Command("tap buttonAdRemove");
            // Buy on the upgrade offer ends in a cancelled purchase, which the app reports in an
            // alert.
            string bought = device.Command("tap Buy");
            Assert.Contains("titleLabel TextView \"Purchase problem\"", bought);
            Assert.Contains("messageLabel TextView \"The purchase was cancelled.\"", bought);
            device.Command("tap OK");

            // The main ad button opens the same upgrade offer, and its restore finds no purchase;
            // Pro stays off and the ad area stays.
            Assert.Contains("titleLabel TextView \"Upgrade to Pro\"", device.Command("tap buttonAdMain"));
            Assert.Contains("messageLabel TextView \"No previous purchase was found.\"", device.Command("tap Restore purchase"));
            string main = device.Command("tap OK");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("buttonAdRemove PlaceholderAd", main);
            Assert.False(AppState.Get.ProVersion);
            // The chart screens request their banner at once: it loads (blank) and shows.
            Assert.Contains("ad_view AdView", device.Command("tap customWheel"));
        }

        [Fact]
        public void AnOwnedProductIsRefusedByThePlaceholderLicenceKey()
        {
            Device device = TestDevice.StartOnMain();
            try
            {
                ((InAppBillingImplementation)CrossInAppBilling.Current).MarkOwned("activitytracker.unlock_pro");
                // With the Pro product owned, restore ends in an Error alert instead of unlocking
                // Pro.
                device.Command("tap buttonAdRemove");
                Assert.Contains("titleLabel TextView \"Error\"", device.Command("tap Restore purchase"));
                Assert.Contains("buttonAdRemove PlaceholderAd", device.Command("tap OK"));
                Assert.False(AppState.Get.ProVersion);
            }
            finally
            {
                // Disposing resets the shared billing instance, so the product marked owned here
                // does not reach other tests.
                CrossInAppBilling.Dispose();
            }
        }

        [Fact]
        public void ProVersionCollapsesTheAdArea()
        {
            // The settings callback turns Pro on before the app starts; buttonClose leaves the
            // tutorial that a fresh start opens.
            Device device = TestDevice.Start(settings: () => AppState.Get.ProVersion = true);
            string main = device.Command("tap buttonClose");
            Assert.StartsWith("ActivityMain", main);
            // With Pro, neither ATHeader nor the ad button appears in the dump.
            Assert.DoesNotContain("ATHeader", main);
            Assert.DoesNotContain("buttonAdRemove", main);
        }

        // Nine launches on a day over 130 % of the goal (the default goal is 21,000 steps a week: 3,000 a day,
        // so 130 % is 3,900 steps); the first request of a version only starts its count. The next launch
        // comes a day later.
        private static string NineLaunchesOver130Percent()
        {
            // 5,000 steps today is about 167 % of a 3,000 daily goal, so the first launch already
            // has a day over 130 %.
            Device device = TestDevice.StartOnMain(TestDevice.Today(5000));
            // The first request check of a version stores the version.
            Assert.StartsWith("ActivityMain", TestDevice.WaitFor(device, _ => PreferenceManager.GetDefaultSharedPreferences(device.Context).GetString("ReviewRequest.AppVersion", "") != ""));
            device.Shutdown();
            // Launches 2 to 9 reuse the same data folder, each started and shut down at once,
            // making nine in all; the calling test makes the tenth.
            for (int launch = 2; launch < 10; launch++) TestDevice.Start(dir: device.DataDir).Shutdown();
            ADayLater(device.DataDir);
            return device.DataDir;
        }

        // A day over 130 % arms the request once: the day it was armed goes back one, as when the next
        // launch comes a day later.
        private static void ADayLater(string dir)
        {
            // The change is made through that folder's default shared preferences and committed
            // before shutdown, so the app's next start reads the earlier date.
            Device device = TestDevice.Boot(dir: dir);
            PreferenceManager.GetDefaultSharedPreferences(device.Context).Edit()
                .PutString("LastEventDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Commit();
            device.Shutdown();
        }

        // The request comes 5 s after the main screen's refresh, later on a busy machine.
        private static string WaitForReview(Device device) { return TestDevice.WaitFor(device, screen => screen.Contains("titleLabel TextView \"Rate the app\"")); }

        [Fact]
        public void AfterTenLaunchesADayOver130PercentAsksForARatingThatOpensTheMarket()
        {
            // 3,899 steps is just under 3,900, which is 130 % of the daily goal, so no request
            // comes in the first 5.5 s; the two extra steps cross the line.
            Device device = TestDevice.Start(TestDevice.Today(3899), NineLaunchesOver130Percent());
            Assert.StartsWith("ActivityMain", device.Command("wait 5500"));
            device.Command("steps 2");
            string ask = WaitForReview(device);
            Assert.Contains("messageLabel TextView \"Enjoying ActivityTracker? Please take a moment to rate it. Thank you for your support!\"", ask);
            // Accepting opens the store page, which is the only implicit intent sent.
            Assert.StartsWith("ActivityMain", device.Command("tap Button#1"));
            Assert.Equal("android.intent.action.VIEW market://details?id=com.zenmezo.ActivityTracker", Device.Describe(Assert.Single(device.ImplicitIntents)));
        }

        [Fact]
        public void TheReviewRequestAsksAgainAfterRemindLaterAndNotAfterDecline()
        {
            string dir = NineLaunchesOver130Percent();
            Device device = TestDevice.Start(dir: dir);
            Assert.Contains("titleLabel TextView \"Rate the app\"", WaitForReview(device));
            // Remind me later keeps the request alive: a day later it comes back.
            device.Command("tap Remind me later");
            device.Shutdown();

            ADayLater(dir);
            device = TestDevice.Start(dir: dir);
            Assert.Contains("titleLabel TextView \"Rate the app\"", WaitForReview(device));
            device.Command("tap Don't ask again");
            device.Shutdown();

            ADayLater(dir);
            device = TestDevice.Start(dir: dir);
            // After Don't ask again, a day later the main screen stays up and no intent is sent.
            Assert.StartsWith("ActivityMain", device.Command("wait 5500"));
            Assert.Empty(device.ImplicitIntents);
        }

        [Fact]
        public void TheTutorialShowsSixPagesAndClosesToTheMainScreen()
        {
            Device device = TestDevice.Start();
            string page = device.Screen();
            Assert.StartsWith("ActivityTutorial", page);
            // The pager reports its current page and the page count, six.
            Assert.Contains("viewPager ViewPager page=0/6", page);
            Assert.Contains("pageLabelTitle TextView \"Welcome!\"", page);
            // The manifest declares both permissions, so the device has granted them.
            Assert.Contains("pageButton Button \"Access granted\" disabled", page);
            // The second page's button is disabled as well, since its permission is also granted.
            Assert.Contains("pageButton Button \"Access granted\" disabled", device.Command("swipe viewPager left"));
            for (int n = 2; n < 6; n++) page = device.Command("swipe viewPager left");
            Assert.Contains("viewPager ViewPager page=5/6", page);
            // The last page offers the Google Fit import; cancelling its dialog keeps the pager on
            // that page.
            Assert.Contains("titleLabel TextView \"Import from Google Fit\"", device.Command("tap Import from Google Fit"));
            Assert.Contains("page=5/6", device.Command("tap Cancel"));
            Assert.StartsWith("ActivityMain", device.Command("tap buttonClose"));

            device.Command("tap buttonMenu");
            // Menu item 1 reopens the tutorial from its first page.
            Assert.Contains("page=0/6", device.Command("item listMenu 1"));
            Assert.StartsWith("ActivityMain", device.Command("tap buttonClose"));
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensTheWebsiteAndEmail()
        {
            Device device = TestDevice.StartOnMain();
            device.Command("widget add simple");
            device.Command("tap buttonMenu");
            string about = device.Command("item listMenu 9");
            Assert.StartsWith("ActivityAbout", about);
            Assert.Contains("tvVersion TextView \"ActivityTracker 1.0.1\"", about);
            // Back on About after another screen, each link still sends one intent.
            device.Command("widget tap 1");
            device.Command("back");
            device.Command("tap tvWebsite");
            device.Command("tap tvEmail");
            Assert.StartsWith("ActivityMain", device.Command("tap ivCloseBtnAboutActivity"));
            // The intents come in tap order: the website first, then an email chooser.
            Assert.Equal("android.intent.action.VIEW https://fitness-app.example", Device.Describe(device.ImplicitIntents[0]));
            Assert.StartsWith("android.intent.action.CHOOSER android.intent.extra.INTENT=[android.intent.action.SENDTO mailto:contact@fitness-app.example?", Device.Describe(device.ImplicitIntents[1]));
        }

        [Fact]
        public void TheDrawerSharesAScreenshotAndOpensLinksEmailAndSettings()
        {
            Device device = TestDevice.StartOnMain();
            string screenshot = Path.Combine(device.ExternalDir, "ActivityTracker", "ActivityTracker-Screenshot.jpg");
            for (int item = 0; item < 8; item++)
            {
                // Item 1 opens the tutorial rather than staying on the main screen, so it is left
                // out of this loop.
                if (item == 1) continue;
                device.Command("tap buttonMenu");
                Assert.StartsWith("ActivityMain", device.Command("item listMenu " + item));
                // Item 0 saves a screenshot before sharing it; its first three bytes must be the
                // JPEG start marker FF D8 FF.
                if (item == 0) Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, File.ReadAllBytes(screenshot)[..3]);
            }
            string[] intents = device.Command("intents").Split('\n');
            // The share chooser wraps a SEND of the JPEG, whose content URI is the file provider's
            // authority followed by the screenshot's full path.
            Assert.Equal("android.intent.action.CHOOSER android.intent.extra.INTENT=[android.intent.action.SEND type=image/jpeg android.intent.extra.STREAM=content://com.zenmezo.ActivityTracker.fileprovider" + screenshot + "] android.intent.extra.TITLE=Share", intents[0]);
            Assert.Equal("android.intent.action.VIEW https://app-site.example/help-android.html", intents[1]);
            Assert.Equal("android.intent.action.VIEW https://app-site.example/privacy-policy.html", intents[2]);
            Assert.StartsWith("android.intent.action.CHOOSER android.intent.extra.INTENT=[android.intent.action.SENDTO mailto:support@app-site.example?", intents[3]);
            // No Twitter, Facebook or Instagram app is installed: their web pages open instead.
            Assert.Equal("android.intent.action.VIEW https://twitter.com/SampleAppAccount", intents[4]);
            Assert.Equal("android.intent.action.VIEW https://www.facebook.com/100000000000000", intents[5]);
            Assert.Equal("android.intent.action.VIEW https://www.instagram.com/sampleappaccount/", intents[6]);

            device.Command("tap buttonMenu");
            // Item 8 opens Settings on its top-level title.
            Assert.Contains("settingsTitle TextView \"Settings\"", device.Command("item listMenu 8"));
        }
    }
}
