// Stand-in for the Google Fit history behind Fitness.HistoryApi: a step store file in the device folder, aggregated into the buckets a DataReadRequest asks for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Gms.Common.Apis;
using Android.Gms.Fitness.Data;
using Android.Gms.Fitness.Request;
using Android.Gms.Fitness.Result;
using Java.Util.Concurrent;

namespace Android.Gms.Fitness
{
    /// <summary>
    /// The signed-in user's Fit history: DEVICE_DATA/fit-steps.txt, a line per record,
    /// "yyyy-MM-dd HH:mm[:ss] STEPS [ACTIVE_MINUTES]" in the phone's local time. No file: no history.
    /// </summary>
    public static class FitnessHistory
    {
        public const string StoreFile = "fit-steps.txt";
        private const int Walking = 7;

        private static DataSource Aggregated(DataType type)
        {
            return new DataSource.Builder().SetDataType(type).SetType(DataSource.TypeDerived)
                .SetAppPackageName("com.google.android.gms").SetStreamName("aggregated").Build();
        }

        /// <summary>The store's records: (time in ms since the epoch, steps, active minutes).</summary>
        private static List<(long time, int steps, double minutes)> Records()
        {
            var records = new List<(long, int, double)>();
            string path = Path.Combine(Android.Host.Device.Current.DataDir, StoreFile);
            if (!File.Exists(path)) return records;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length < 3 || !DateTime.TryParseExact(p[0] + " " + p[1], new[] { "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss" },
                    CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime time) || !int.TryParse(p[2], out int steps)) continue;
                double minutes = p.Length > 3 && double.TryParse(p[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double m) ? m : 0;
                records.Add((new DateTimeOffset(time).ToUnixTimeMilliseconds(), steps, minutes));
            }
            return records;
        }

        /// <summary>
        /// Answers an aggregate request: time buckets of the requested length from its start to its end,
        /// each with a data set per aggregate asked for, in order: the steps summed, and the active time
        /// as an activity summary (walking). A bucket without records has empty data sets.
        /// </summary>
        internal static DataReadResult Read(DataReadRequest request)
        {
            var records = Records();
            long start = request.GetStartTime(TimeUnit.Milliseconds), end = request.GetEndTime(TimeUnit.Milliseconds);
            long length = request.GetBucketDuration(TimeUnit.Milliseconds);
            var buckets = new List<Bucket>();
            for (long from = start; from < end; from += length)
            {
                long to = Math.Min(from + length, end);
                int steps = 0, segments = 0;
                double minutes = 0;
                foreach (var r in records)
                {
                    if (r.time < from || r.time >= to) continue;
                    steps += r.steps;
                    if (r.minutes > 0) { minutes += r.minutes; segments++; }
                }
                var sets = new List<DataSet>();
                foreach (DataType type in request.OutputDataTypes)
                {
                    DataSet set = DataSet.Create(Aggregated(type));
                    if (type == DataType.AggregateStepCountDelta && steps > 0)
                    {
                        DataPoint point = set.CreateDataPoint();
                        point.GetValue(Field.FieldSteps).SetInt(steps);
                        set.Add(point);
                    }
                    else if (type == DataType.AggregateActivitySummary && segments > 0)
                    {
                        DataPoint point = set.CreateDataPoint();
                        point.GetValue(Field.FieldActivity).SetInt(Walking);
                        point.GetValue(Field.FieldDuration).SetInt((int)Math.Round(minutes * 60000));
                        point.GetValue(Field.FieldNumSegments).SetInt(segments);
                        set.Add(point);
                    }
                    sets.Add(set);
                }
                buckets.Add(new Bucket(from, sets));
            }
            return new DataReadResult(buckets);
        }
    }
}
