// Stand-in for Mono.Android: Android.Hardware (SensorManager, Sensor, SensorEvent, ISensorEventListener) - members the app calls, plain; sensors report their values through the device.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1,
        Pressure = 6,
        StepCounter = 19,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Normal = 3,
    }

    public enum SensorStatus
    {
    }

    public enum SensorReportingMode
    {
        Continuous = 0,
        OnChange = 1,
    }

    public sealed class Sensor : Java.Lang.Object
    {
        public Sensor(SensorType type) { Type = type; }
        public SensorType Type { get; }
        public SensorReportingMode ReportingMode { get { return Type == SensorType.StepCounter ? SensorReportingMode.OnChange : SensorReportingMode.Continuous; } }
    }

    public class SensorEvent : Java.Lang.Object
    {
        public SensorEvent(Sensor sensor, long timestamp, IList<float> values) { Sensor = sensor; Timestamp = timestamp; Values = values; }
        public Sensor Sensor { get; }
        public long Timestamp { get; }
        public IList<float> Values { get; }
    }

    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public class SensorManager : Java.Lang.Object
    {
        public const float PressureStandardAtmosphere = 1013.25f;

        internal sealed class Registration
        {
            public ISensorEventListener Listener;
            public Sensor Sensor;
        }

        private readonly List<Sensor> sensors = new List<Sensor>();
        private readonly List<Registration> registrations = new List<Registration>();

        /// <summary>
        /// Android gives apps no public constructor for this class. This stub is built from a fixed
        /// list of sensors, and GetDefaultSensor returns the first sensor of the requested type.
        /// </summary>
        public SensorManager(IEnumerable<Sensor> sensors) { this.sensors.AddRange(sensors); }

        public Sensor GetDefaultSensor(SensorType type) { return sensors.Find(s => s.Type == type); }

        /// <summary>
        /// The sampling period is ignored. Events arrive only when Report is called, whatever delay
        /// is requested.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriod)
        {
            if (listener == null || sensor == null) return false;
            lock (registrations)
            {
                if (registrations.Exists(r => r.Listener == listener && r.Sensor == sensor)) return true;
                registrations.Add(new Registration { Listener = listener, Sensor = sensor });
            }
            // An on-change sensor reports its current value as soon as a listener is registered, on the main thread.
            float[] last;
            lock (lastValues) lastValues.TryGetValue(sensor, out last);
            if (sensor.ReportingMode == SensorReportingMode.OnChange && last != null)
                Android.Host.Device.Current?.Post(() => { if (Registered(listener, sensor)) listener.OnSensorChanged(new SensorEvent(sensor, Timestamp(), last)); });
            return true;
        }

        private readonly Dictionary<Sensor, float[]> lastValues = new Dictionary<Sensor, float[]>();
        /// <summary>
        /// This is the host tick count in milliseconds scaled to nanoseconds, so 5 ms reads as
        /// 5000000 and the sub-millisecond digits are always zero.
        /// </summary>
        private static long Timestamp() { return Environment.TickCount64 * 1000000L; }
        private bool Registered(ISensorEventListener listener, Sensor sensor) { lock (registrations) return registrations.Exists(r => r.Listener == listener && r.Sensor == sensor); }

        /// <summary>What the sensor hardware reports: kept as its last value and delivered to each listener registered on it.</summary>
        internal void Report(Sensor sensor, params float[] values)
        {
            lock (lastValues) lastValues[sensor] = values;
            List<ISensorEventListener> listeners;
            lock (registrations) listeners = registrations.FindAll(r => r.Sensor == sensor).ConvertAll(r => r.Listener);
            foreach (ISensorEventListener l in listeners)
                l.OnSensorChanged(new SensorEvent(sensor, Timestamp(), values));
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (registrations) registrations.RemoveAll(r => r.Listener == listener);
        }

        public static float GetAltitude(float p0, float p)
        {
            const float coef = 1.0f / 5.255f;
            return 44330.0f * (1.0f - (float)Math.Pow(p / p0, coef));
        }
    }
}
