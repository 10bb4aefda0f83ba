// Stand-in for a run recorded by the sytaZo gauge: its header and the samples of each channel,
// the differential and average channels computed from the module readings as they are recorded.
using System;
using System.Collections.Generic;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common.Util;

namespace GarvoNia.Simulator
{
    public class SimulatedRun
    {
        private readonly double[] _sums;

        public SimulatedRun(DateTime startTime, string tag, int periodMs, List<sytaZoProtocol.ChannelInfo> channels)
        {
            StartTime = startTime;
            Tag = tag ?? string.Empty;
            PeriodMs = periodMs;
            Channels = channels;
            Samples = new List<List<float>>();
            foreach (sytaZoProtocol.ChannelInfo channel in channels)
                Samples.Add(new List<float>());
            _sums = new double[channels.Count];
        }

        public DateTime StartTime { get; private set; }
        public string Tag { get; private set; }
        public int PeriodMs { get; private set; }
        public List<sytaZoProtocol.ChannelInfo> Channels { get; private set; }
        public List<List<float>> Samples { get; private set; }

        public int Points
        {
            get { return Samples[0].Count; }
        }

        /// <summary>
        /// Records one sample of every channel from the module readings.
        /// </summary>
        public void Record(float lower, float upper, float baro)
        {
            int n = Points;
            for (int i = 0; i < Channels.Count; i++)
            {
                sytaZoProtocol.ChannelInfo channel = Channels[i];
                float value;
                switch ((ChassissytaZo.SensorType)channel.SensorType)
                {
                    case ChassissytaZo.SensorType.Differential:
                        if (n == 0)
                            channel.Tare = upper - lower;
                        value = upper - lower - channel.Tare;
                        break;
                    case ChassissytaZo.SensorType.Average:
                        _sums[i] += channel.Position == 1 ? lower : upper;
                        value = (float)(_sums[i] / (n + 1));
                        channel.Average = value;
                        break;
                    case ChassissytaZo.SensorType.BarometricPressure:
                        value = baro;
                        break;
                    default:
                        value = channel.Position == 1 ? lower : upper;
                        break;
                }
                Samples[i].Add(value);
            }
        }

        public sytaZoProtocol.RunInfo Header()
        {
            sytaZoProtocol.RunInfo info = new sytaZoProtocol.RunInfo();
            info.StartTime = Helpers.ToUnixTimeLocal(StartTime);
            info.Tag = Tag;
            info.PeriodMs = PeriodMs;
            info.TotalPoints = Points;
            info.Channels = Channels;
            return info;
        }
    }
}
