/*
 * Persists the hourly activity records in AppState as an XML file of hour elements in the personal
 * folder. LoadDataFromFile parses the file into ATHour values, replaces AppState.Get.HoursArray
 * with them and copies the file to Data-Backup.xml; on a parse failure it copies the backup back
 * and calls itself again. WriteDataToFile rebuilds the whole file from HoursArray under a
 * caller-supplied lock, and CreateTempDataFile and DeleteTempFiles manage an exported copy in the
 * public app folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using Math = System.Math;
using System.Threading.Tasks;
using Android.Content;

namespace ActivityTracker.Engine
{
    public class DataIO
    {
        string fileName;
        string filePathName;
        string filePathDebug; // I will use this for DEBUG purposes, so I can see the file easily
        /// <summary>
        /// Set by CreateTempDataFile; WriteDataToFile writes the export copy here, so that call
        /// must come before any write with exportDataFile set.
        /// </summary>
        public string filePathTemp;

        /// <summary>
        /// Counts restore-and-retry rounds after parse failures and is never reset, so the limit of
        /// five applies across the whole life of this object.
        /// </summary>
        int backupRestoreTries;

        public string FilePath
        {
            get { return filePathName; }
        }

        public DataIO()
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            fileName = "Data.xml";
            filePathName = Path.Combine(folder, fileName);
            filePathDebug = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, fileName);
        }

        /** Returns true on success, false on failure */
        public bool LoadDataFromFile()
        {
            Toolkit.Log("");
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string backupFilePathName = Path.Combine(folder, "Data-Backup.xml");

            // This runs on every entry, including each retry after a parse failure, so an emulator
            // always replaces the data file with freshly generated hours before reading it.
            if(AppState.Get.IsEmulator)
            {
                Toolkit.Log($"Generating emulator default values.");
                GenerateEmulatorXmlFile();
            }


            //If the xml data file doesn't exist, return failure right away.
            if (!File.Exists(filePathName))
            {
                Toolkit.Log("Data.xml doesn't exist.");
                return false;
            }

            // [STEPS][TIME][DATETIME]
            List<ATHour> tempHourData = new List<ATHour>();

            // Read the XML, stuff it into the list, if there's an error, restore backup and try again
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePathName);
                // Matches hour elements at any depth, so the root element's name is not checked.
                XmlNodeList childNodes = doc.GetElementsByTagName("hour");

                for (int c = 0; c < childNodes.Count; c++)
                {
                    XmlNode hourNode = childNodes[c];

                    // Each value stays zero when its attribute is missing or fails to parse, so a
                    // bad count loses only that field, not the hour.
                    int int_steps = 0;
                    int int_floors = 0;
                    float float_time = 0;
                    string string_hour = "";

                    if (hourNode.Attributes != null)
                    {
                        if (hourNode.Attributes["date"] != null)
                            string_hour = hourNode.Attributes["date"].Value;

                        if (hourNode.Attributes["steps"] != null)
                        {
                            try
                            {
                                int_steps = int.Parse(hourNode.Attributes["steps"].Value);
                            }
                            catch (Exception e)
                            {
                                int_steps = 0;
                                Toolkit.Log($"! steps ({c}): {e.Message}");
                            }
                        }

                        if (hourNode.Attributes["time"] != null)
                        {
                            try
                            {
                                // Parsed with the invariant culture to match WriteDataToFile,
                                // which writes time with a dot separator whatever the device
                                // locale.
                                float_time = float.Parse(hourNode.Attributes["time"].Value, 
                                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch (Exception e)
                            {
                                float_time = 0;
                                Toolkit.Log($"! activeTime ({c}): {e.Message}");
                            }
                        }

                        if (hourNode.Attributes["floors"] != null)
                        {
                            try
                            {
                                int_floors = int.Parse(hourNode.Attributes["floors"].Value);
                            }
                            catch (Exception e)
                            {
                                int_floors = 0;
                                Toolkit.Log($"! floors ({c}): {e.Message}");
                            }
                        }
                    }

                    if (string_hour == "")
                    {
                        //lets go to next record, we don't have useable data for this hour.
                        Toolkit.Log("! <hour> date is invalid, ignore this hour and skip to the next one");
                        continue;
                    }
                    else
                    {
                        DateTime dt_date = DateTime.MinValue;

                        try
                        {
                            // Parsed with the current culture; a date that will not parse drops
                            // only this record, not the whole load.
                            dt_date = DateTime.Parse(string_hour);
                        }
                        catch (Exception e)
                        {
                            Toolkit.Log($"! date ({c}): {e.Message}");
                            continue;
                        }

                        DateTimeFormatInfo fi = System.Globalization.DateTimeFormatInfo.CurrentInfo;
                        // The week number follows the current culture's week rule and first
                        // weekday, so the same file can give different week numbers under
                        // different locales.
                        int calendarY_week = fi.Calendar.GetWeekOfYear(dt_date, fi.CalendarWeekRule, fi.FirstDayOfWeek);

                        float fixedTime = Toolkit.FixActiveTime(float_time, int_steps);
                        ATHour newHour = new ATHour(int_steps, int_floors, fixedTime, 
                                                    dt_date.Hour, dt_date.Day, (int)dt_date.DayOfWeek, calendarY_week, dt_date.Month, dt_date.Year);

                        tempHourData.Add(newHour);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the document itself fails, since per-field errors are
                // caught above. Five failures each restore and retry; the sixth returns false, so
                // one call reads the file at most six times.
                Toolkit.Log("! Failed to read/parse Data.xml: " + ex.Message);
                // The file exists, but is corrupt. Replace it with the backup if we can...
                if (backupRestoreTries < 5)
                {
                    backupRestoreTries++;
                }
                else
                {
                    return false;
                }

                try
                {
                    // If the backup cannot be copied the error is only logged and the retry still
                    // runs, reading the same file until the counter runs out.
                    File.Copy(backupFilePathName, filePathName, true);
                    Toolkit.Log("! Data-Backup.xml restored successfully");
                }
                catch (Exception copyEx)
                {
                    Toolkit.Log("! Data-Backup.xml failed to restore: " + copyEx.Message);
                }

                Task.Delay(1000).Wait();

                // The retry's result becomes this call's result; HoursArray is set only by a pass
                // that parses successfully.
                return LoadDataFromFile();
            }

            // A readable file with no usable hours counts as failure: HoursArray keeps its old
            // contents and no backup is written.
            if (tempHourData.Count == 0)
            {
                Toolkit.Log("No records found, Data.xml is empty!");
                return false;
            }

            //Save readed data to the app
            Toolkit.Log("Data.xml successfully loaded");
            AppState.Get.HoursArray = tempHourData;

            // Copy the data file to the backup path
            try
            {
                // The backup is refreshed only after a successful, non-empty load, so a corrupt or
                // empty data file never overwrites a good backup.
                File.Copy(filePathName, backupFilePathName, true);
                Toolkit.Log("Data-Backup.xml created successfully");
            }
            catch (Exception ex)
            {
                Toolkit.Log("Data-Backup.xml failed to write: " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Builds the whole document in memory and replaces the file in one write; the lock covers
        /// only the file operations, not the reading of HoursArray above.
        /// </summary>
        public void WriteDataToFile(object lockObject, bool exportDataFile = false)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + System.Environment.NewLine;
            xml += "<hours>" + System.Environment.NewLine;

            for (int c = 0; c < AppState.Get.HoursArray.Count; c++)
            {
                ATHour hour = AppState.Get.HoursArray[c];
                // Month, day and hour are padded to two digits and minutes are always 00; month 3,
                // day 5 and hour 7 give -03-05 07:00 after the year.
                string date = String.Format("{0}-{1}-{2} {3}:00", hour.year, hour.month.ToString("D2"), hour.day.ToString("D2"), hour.hour.ToString("D2"));

                // An hour with all three values zero is left out entirely, so it is absent after
                // the next load.
                if (hour.steps != 0 || hour.floors != 0 || hour.time != 0)
                {
                    // Each attribute below is written only when positive; the loader reads a
                    // missing attribute as zero.
                    xml += "\t<hour date=\"" + date + "\" ";

                    // add steps attribute
                    if (hour.steps > 0)
                        xml += string.Format("steps=\"{0}\" ", hour.steps);

                    // add floors attribute
                    if (hour.floors > 0)
                        xml += string.Format("floors=\"{0}\" ", hour.floors);

                    // add activeTime attribute
                    if (hour.time > 0f)
                    {
                        // Rounded to two decimals and written with the invariant culture, so
                        // 1.2371 becomes 1.24 with a dot whatever the locale.
                        float time = (float)Math.Round(hour.time, 2);
                        xml += "time=\"" + time.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + "\" ";
                    }

                    xml += "/>" + System.Environment.NewLine;
                }
            }

            xml += "</hours>" + System.Environment.NewLine;

            try
            {
                //create only the xml file we can save and read data from
                Toolkit.Log("Saving data file to " + filePathName);

                lock (lockObject)
                {
                    File.WriteAllText(filePathName, xml);

                    if (exportDataFile)
                    {
                        File.WriteAllText(filePathTemp, xml);
                    }
                    else
                    {
                        // Every file directly in the public app folder is deleted, including an
                        // earlier export copy.
                        DeleteTempFiles();
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed; the caller gets no signal that the write
                // failed.
                Toolkit.Log("! Failed to write " + fileName + " file with the following error: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the four in-memory arrays and today's count; with clearXml the file is rewritten
        /// as an empty hours root and the public app folder is emptied.
        /// </summary>
        public void DeleteAllData(bool clearXml = true)
        {
            AppState.Get.HoursArray.Clear();
            AppState.Get.DaysArray.Clear();
            AppState.Get.WeeksArray.Clear();
            AppState.Get.MonthsArray.Clear();

            AppState.Get.TodayStepsCount = 0;

            if (clearXml)
                WriteDataToFile(AppState.Get.XMLLock);
        }

        /// <summary>
        /// Copies the data file on disk, not the in-memory arrays, and returns the copy's path, or
        /// an empty string if the copy fails.
        /// </summary>
        public string CreateTempDataFile()
        {
            //Defines internal tempFilePath
            filePathTemp = Toolkit.PublicAppFolderPath();
            filePathTemp = Path.Combine(filePathTemp, "ActivityTracker-Data.xml");

            FileInfo file = new FileInfo(filePathTemp);
            file.Directory.Create();

            //Copy from internal to temp public folder
            try
            {
                File.Copy(filePathName, filePathTemp, true);
            }
            catch (Exception e)
            {
                Toolkit.Log(e.ToString());
                return "";
            }

            return filePathTemp;
        }

        /// <summary>
        /// Deletes only the files directly inside the public app folder; subfolders and the folder
        /// itself stay.
        /// </summary>
        public void DeleteTempFiles()
        {
            if (Directory.Exists(Toolkit.PublicAppFolderPath()))
            {
                DirectoryInfo dir = new DirectoryInfo(Toolkit.PublicAppFolderPath());

                foreach (FileInfo file in dir.GetFiles())
                {
                    file.Delete();
                }
            }
        }

        // *** P R I V A T E  *** //

        //GENERATES AN XML WITH 16 HOURS PER DAY OF RANDOM STEPS AND ACTIVETIME FOR THE LAST 30 WEEKS.
        private void GenerateEmulatorXmlFile()
        {
            DateTime currentDate = DateTime.Now;
            string xmlString = "<hours>";
            Random rnd = new Random();

            for (int d = 0; d < 30 * 7; d++)
            {
                // Hours run from 22 down to 7; hours below 10 are written without a leading zero,
                // which DateTime.Parse still accepts.
                for (int h = 22; h > 6; h--)
                {
                    // Next(1, 7) returns 1 to 6, so about one hour in six gets zero steps; the
                    // rest get 0 to 1799.
                    int steps = rnd.Next(1, 7) == 1 ? 0 : rnd.Next(0, 1800);
                    // Time is steps divided by 90, so 900 steps give 10.
                    double time =  Math.Round(steps / 60d / 1.5, 2);

                    xmlString += $"<hour date=\"{currentDate.Year}-{currentDate.Month.ToString("d2")}-" +
                        $"{currentDate.Day.ToString("d2")} {h}:00\" " +
                        $"steps=\"{steps}\" time=\"{time.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)}\" />";
                }

                currentDate = currentDate.AddDays(-1);
            }

            xmlString += "</hours>";

            // The string is parsed into a document before saving; errors from either step are
            // logged, not thrown, and the file is overwritten on each call.
            XmlDocument xml = new XmlDocument();

            try
            {
                xml.LoadXml(xmlString);
            }
            catch (Exception e)
            {
                Toolkit.Log(e.Message);
            }

            try
            {
                xml.Save(filePathName);
            }
            catch (Exception e)
            {
                Toolkit.Log("Failed to create emulator XML file: " + e.Message);
            }
        }
    }
}
