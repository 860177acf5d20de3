/*
 * Starts a free user on the main screen with one stored hour of yesterday, opens Settings and then
 * Data management, and taps the backup, restore and delete rows in turn. Each row must bring up
 * only the Pro upgrade offer. Declining it must return to the Data management page.
 */
using System;
using Android.Host;

namespace ActivityTracker.Tests
{
    public class DataManagementTests
    {
        [Fact]
        public void BackupRestoreAndDeleteOnlyOfferThePurchaseToAFreeUser()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1).AddHours(9);
            Device device = TestDevice.StartOnMain(folder => TestDevice.WriteData(folder, TestDevice.Hour(yesterday, 1234, 12)));
            device.Command("tap buttonSettings");
            device.Command("tap Data management");

            foreach (string row in new[] { "Back up activity data (PRO)", "Restore activity data (PRO)", "Delete all data" })
            {
                Assert.Contains("titleLabel TextView \"Upgrade to Pro\"", device.Command("tap " + row));
                string screen = device.Command("tap No, thanks");
                Assert.StartsWith("ActivitySettings", screen);
                Assert.Contains("settingsTitle TextView \"Data management\"", screen);
            }
            // No row sent an intent to another app, and the 1,234-step hour is still there in
            // memory and in the data file.
            Assert.Empty(device.ImplicitIntents);
            Assert.Contains(AppState.Get.HoursArray, h => h.steps == 1234);
            Assert.Contains("steps=\"1234\"", TestDevice.Data(device));
        }
    }
}
