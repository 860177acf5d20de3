// Stand-in for Xamarin.GooglePlayServices.Fitness: Android.Gms.Fitness(.Data, .Request, .Result) (FitnessClass, DataType, Field, DataSource, DataPoint, DataSet, Bucket, Value, DataReadRequest, DataReadResult...) - members the app calls, plain; data kept in real fields.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Gms.Common.Apis;
using Android.Gms.Fitness.Data;
using Android.Gms.Fitness.Request;
using Android.Runtime;
using Java.Util.Concurrent;

namespace Android.Gms.Fitness
{
    public interface IHistoryApi : IJavaObject
    {
        PendingResult ReadData(GoogleApiClient client, DataReadRequest request);
    }

    public interface IRecordingApi : IJavaObject
    {
        PendingResult ListSubscriptions(GoogleApiClient client);
    }

    public static class FitnessClass
    {
        public static readonly Api HISTORY_API = new Api();
        public static readonly Api RECORDING_API = new Api();
        public static readonly Scope ScopeActivityRead = new Scope("https://www.googleapis.com/auth/fitness.activity.read");
        public static readonly IHistoryApi HistoryApi = new HistoryApiImpl();
        public static readonly IRecordingApi RecordingApi = new RecordingApiImpl();

        private sealed class HistoryApiImpl : Java.Lang.Object, IHistoryApi
        {
            /// <summary>
            /// The client goes unused and the answer comes from the local step store at once,
            /// though the callback still waits on the main thread's queue; the public api reads the
            /// user's Fit history through the connected client.
            /// </summary>
            public PendingResult ReadData(GoogleApiClient client, DataReadRequest request)
            {
                PendingResult pending = new PendingResult();
                pending.SetResult(FitnessHistory.Read(request));
                return pending;
            }
        }

        private sealed class RecordingApiImpl : Java.Lang.Object, IRecordingApi
        {
            public PendingResult ListSubscriptions(GoogleApiClient client) { return new PendingResult(); }
        }
    }
}

namespace Android.Gms.Fitness.Data
{
    public sealed class Field : Java.Lang.Object
    {
        public const int FormatInt32 = 1;

        public static readonly Field FieldSteps = new Field("steps", FormatInt32);
        public static readonly Field FieldActivity = new Field("activity", FormatInt32);
        public static readonly Field FieldDuration = new Field("duration", FormatInt32);
        public static readonly Field FieldNumSegments = new Field("num_segments", FormatInt32);

        private Field(string name, int format) { Name = name; Format = format; }

        public string Name { get; }
        public int Format { get; }

        public override bool Equals(object obj) { return obj is Field f && f.Name == Name && f.Format == Format; }
        public override int GetHashCode() { return Name.GetHashCode(); }
        public override string ToString() { return Name + "(i)"; }
    }

    public sealed class DataType : Java.Lang.Object
    {
        public static readonly DataType TypeStepCountDelta = new DataType("com.google.step_count.delta", Field.FieldSteps);
        public static readonly DataType TypeActivitySegment = new DataType("com.google.activity.segment", Field.FieldActivity);
        public static readonly DataType AggregateStepCountDelta = TypeStepCountDelta;
        public static readonly DataType AggregateActivitySummary = new DataType("com.google.activity.summary", Field.FieldActivity, Field.FieldDuration, Field.FieldNumSegments);

        private DataType(string name, params Field[] fields)
        {
            Name = name;
            Fields = new ReadOnlyCollection<Field>(fields);
        }

        public string Name { get; }
        public IList<Field> Fields { get; }

        public int IndexOf(Field field)
        {
            int i = Fields.IndexOf(field);
            if (i < 0) throw new Java.Lang.IllegalArgumentException(field + " not a field of " + this);
            return i;
        }

        public override string ToString() { return "DataType{" + Name + "[" + string.Join(", ", Fields) + "]}"; }
    }

    /// <summary>
    /// Only int values are held in this stub; the public Value also holds floats, strings and maps.
    /// </summary>
    public sealed class Value : Java.Lang.Object
    {
        private int intValue;

        internal Value(int format) { Format = format; }

        public int Format { get; }

        public int AsInt()
        {
            if (Format != Field.FormatInt32) throw new Java.Lang.IllegalStateException("Field does not hold an int");
            return intValue;
        }

        public void SetInt(int value)
        {
            if (Format != Field.FormatInt32) throw new Java.Lang.IllegalStateException("Field does not hold an int");
            intValue = value;
        }
    }

    public sealed class DataSource : Java.Lang.Object
    {
        public const int TypeRaw = 0;
        public const int TypeDerived = 1;

        private DataSource(Builder builder)
        {
            DataType = builder.dataType;
            Type = builder.type;
            StreamName = builder.streamName ?? "";
            AppPackageName = builder.appPackageName;
        }

        public DataType DataType { get; }
        public int Type { get; }
        public string StreamName { get; }
        public string AppPackageName { get; }
        public string StreamIdentifier
        {
            get
            {
                string typeName = Type == TypeRaw ? "raw" : "derived";
                string id = typeName + ":" + DataType.Name;
                if (AppPackageName != null) id += ":" + AppPackageName;
                if (StreamName.Length > 0) id += ":" + StreamName;
                return id;
            }
        }

        public override bool Equals(object obj) { return obj is DataSource s && s.StreamIdentifier == StreamIdentifier; }
        public override int GetHashCode() { return StreamIdentifier.GetHashCode(); }
        public override string ToString() { return "DataSource{" + StreamIdentifier + "}"; }

        public sealed class Builder : Java.Lang.Object
        {
            internal DataType dataType;
            internal int type = -1;
            internal string streamName;
            internal string appPackageName;

            public Builder() { }

            public Builder SetDataType(DataType dataType) { this.dataType = dataType; return this; }
            public Builder SetType(int type) { this.type = type; return this; }
            public Builder SetStreamName(string streamName) { this.streamName = streamName; return this; }
            public Builder SetAppPackageName(string packageName) { appPackageName = packageName; return this; }

            public DataSource Build()
            {
                if (dataType == null) throw new Java.Lang.IllegalStateException("No data type given");
                if (type < 0) throw new Java.Lang.IllegalStateException("No data source type given");
                return new DataSource(this);
            }
        }
    }

    /// <summary>
    /// Points carry no time in this stub, unlike the public DataPoint, which holds a timestamp or a
    /// start and end time.
    /// </summary>
    public sealed class DataPoint : Java.Lang.Object
    {
        private readonly Value[] values;

        private DataPoint(DataSource dataSource)
        {
            DataSource = dataSource;
            IList<Field> fields = dataSource.DataType.Fields;
            values = new Value[fields.Count];
            for (int i = 0; i < values.Length; i++) values[i] = new Value(fields[i].Format);
        }

        public static DataPoint Create(DataSource dataSource) { return new DataPoint(dataSource); }

        public DataSource DataSource { get; }
        public DataType DataType { get { return DataSource.DataType; } }

        public Value GetValue(Field field) { return values[DataType.IndexOf(field)]; }
    }

    public sealed class DataSet : Java.Lang.Object
    {
        private readonly List<DataPoint> dataPoints = new List<DataPoint>();

        private DataSet(DataSource dataSource) { DataSource = dataSource; }

        public static DataSet Create(DataSource dataSource) { return new DataSet(dataSource); }

        public DataSource DataSource { get; }
        public IList<DataPoint> DataPoints { get { return dataPoints.AsReadOnly(); } }

        public DataPoint CreateDataPoint() { return DataPoint.Create(DataSource); }

        public void Add(DataPoint dataPoint)
        {
            if (!dataPoint.DataSource.Equals(DataSource)) throw new Java.Lang.IllegalArgumentException("Data point from another source: " + dataPoint.DataSource);
            dataPoints.Add(dataPoint);
        }
    }

    /// <summary>
    /// A bucket keeps only its start here; the public Bucket also knows its end time and can hand
    /// out a data set by type.
    /// </summary>
    public sealed class Bucket : Java.Lang.Object
    {
        public const int TypeTime = 1;

        private readonly long startTimeMillis;

        internal Bucket(long startTimeMillis, IList<DataSet> dataSets)
        {
            this.startTimeMillis = startTimeMillis;
            DataSets = new ReadOnlyCollection<DataSet>(new List<DataSet>(dataSets));
        }

        public IList<DataSet> DataSets { get; }

        public long GetStartTime(TimeUnit timeUnit) { return timeUnit.Convert(startTimeMillis, TimeUnit.Milliseconds); }
    }

    public sealed class Subscription : Java.Lang.Object
    {
        public DataType DataType { get; }
    }
}

namespace Android.Gms.Fitness.Request
{
    public interface IOnDataPointListener : IJavaObject
    {
    }

    public sealed class DataReadRequest : Java.Lang.Object
    {
        private readonly long startTimeMillis;
        private readonly long endTimeMillis;
        private readonly long bucketDurationMillis;

        private DataReadRequest(Builder builder)
        {
            startTimeMillis = builder.startTimeMillis;
            endTimeMillis = builder.endTimeMillis;
            bucketDurationMillis = builder.bucketDurationMillis;
            OutputDataTypes = builder.outputDataTypes.AsReadOnly();
        }

        /// <summary>The aggregate data types asked for, in the order of the Aggregate calls (each bucket's data sets follow it).</summary>
        internal IList<DataType> OutputDataTypes { get; }

        public long GetStartTime(TimeUnit timeUnit) { return timeUnit.Convert(startTimeMillis, TimeUnit.Milliseconds); }
        public long GetEndTime(TimeUnit timeUnit) { return timeUnit.Convert(endTimeMillis, TimeUnit.Milliseconds); }
        public long GetBucketDuration(TimeUnit timeUnit) { return timeUnit.Convert(bucketDurationMillis, TimeUnit.Milliseconds); }

        public sealed class Builder : Java.Lang.Object
        {
            internal long startTimeMillis;
            internal long endTimeMillis;
            internal long bucketDurationMillis;
            internal int bucketType;
            internal readonly List<DataType> aggregatedDataTypes = new List<DataType>();
            internal readonly List<DataSource> aggregatedDataSources = new List<DataSource>();
            internal readonly List<DataType> outputDataTypes = new List<DataType>();

            public Builder() { }

            public Builder Aggregate(DataSource dataSource, DataType outputDataType)
            {
                if (!aggregatedDataSources.Contains(dataSource)) aggregatedDataSources.Add(dataSource);
                if (!outputDataTypes.Contains(outputDataType)) outputDataTypes.Add(outputDataType);
                return this;
            }

            public Builder Aggregate(DataType inputDataType, DataType outputDataType)
            {
                if (!aggregatedDataTypes.Contains(inputDataType)) aggregatedDataTypes.Add(inputDataType);
                if (!outputDataTypes.Contains(outputDataType)) outputDataTypes.Add(outputDataType);
                return this;
            }

            public Builder BucketByTime(int duration, TimeUnit timeUnit)
            {
                if (duration <= 0) throw new Java.Lang.IllegalArgumentException("Segment duration is not positive: " + duration);
                bucketType = Bucket.TypeTime;
                bucketDurationMillis = timeUnit.ToMillis(duration);
                return this;
            }

            public Builder SetTimeRange(long start, long end, TimeUnit timeUnit)
            {
                startTimeMillis = timeUnit.ToMillis(start);
                endTimeMillis = timeUnit.ToMillis(end);
                return this;
            }

            /// <summary>
            /// A no-op in this stub; in the public builder it lets the read reach data held on the
            /// Fit servers, not just on the device.
            /// </summary>
            public Builder EnableServerQueries() { return this; }

            public DataReadRequest Build()
            {
                if (aggregatedDataTypes.Count == 0 && aggregatedDataSources.Count == 0) throw new Java.Lang.IllegalStateException("No data type or source to read");
                if (startTimeMillis <= 0) throw new Java.Lang.IllegalStateException("Start time is not positive: " + startTimeMillis);
                if (endTimeMillis <= 0 || endTimeMillis <= startTimeMillis) throw new Java.Lang.IllegalStateException("End time is not after the start: " + endTimeMillis);
                if (bucketType == 0) throw new Java.Lang.IllegalStateException("Aggregate read without buckets");
                return new DataReadRequest(this);
            }
        }
    }
}

namespace Android.Gms.Fitness.Result
{
    /// <summary>
    /// Only buckets are kept, with no status and no list of unbucketed data sets, both of which the
    /// public result has.
    /// </summary>
    public sealed class DataReadResult : Java.Lang.Object
    {
        internal DataReadResult(IList<Bucket> buckets)
        {
            Buckets = new ReadOnlyCollection<Bucket>(new List<Bucket>(buckets));
        }

        public IList<Bucket> Buckets { get; }
    }

    // The recording api's list never answers here: nothing makes this result.
    public sealed class ListSubscriptionsResult : Java.Lang.Object
    {
        public IList<Subscription> Subscriptions { get; }
    }
}
