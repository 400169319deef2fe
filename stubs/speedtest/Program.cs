// Stand-in for the smoothing program that the CPU stress test starts, which cannot be had here.
// It reads the input that MainWindow.CPUStressTest writes, plans a speed at each point and writes
// output.txt into its working folder, one "X Y Z V" line per point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SpeedTest
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The caller does not quote the path, so a folder with spaces arrives split.
            string inputPath = string.Join(" ", args);
            Dictionary<string, double> header = new Dictionary<string, double>();
            List<double[]> points = new List<double[]>();
            // Numbers use '.' for decimals, as the caller writes them.
            foreach (string line in File.ReadAllLines(inputPath))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2)
                {
                    header[words[0]] = double.Parse(words[1], CultureInfo.InvariantCulture);
                }
                else if (words.Length == 4)
                {
                    points.Add(words.Take(3).Select(word => double.Parse(word, CultureInfo.InvariantCulture)).ToArray());
                }
            }
            double[] speeds = PlanSpeeds(points, header["amax"], header["vmax"], (int)header["NBpts"], header["step"], (int)header["limit"]);
            File.WriteAllLines("output.txt", points.Select((point, i) => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", point[0], point[1], point[2], speeds[i])));
        }

        private static double[] PlanSpeeds(List<double[]> points, double amax, double vmax, int neighbours, double step, int limit)
        {
            int count = points.Count;
            double[] speeds = new double[count];
            // Forward from rest: never above vmax, nor more than amax allows over the segment
            // (v^2 = v0^2 + 2*a*d).
            for (int i = 1; i < count; i++)
            {
                speeds[i] = Math.Min(vmax, Math.Sqrt(speeds[i - 1] * speeds[i - 1] + 2 * amax * Distance(points[i - 1], points[i])));
            }
            // Backward the same way, so the path ends at rest.
            speeds[count - 1] = 0;
            for (int i = count - 2; i >= 0; i--)
            {
                speeds[i] = Math.Min(speeds[i], Math.Sqrt(speeds[i + 1] * speeds[i + 1] + 2 * amax * Distance(points[i], points[i + 1])));
            }
            // Rounds of averaging each inner speed over its neighbours, never raising it, until
            // no speed changes by more than step.
            for (int round = 0; round < limit; round++)
            {
                double[] smoothed = (double[])speeds.Clone();
                double largestChange = 0;
                for (int i = 1; i < count - 1; i++)
                {
                    int first = Math.Max(0, i - neighbours / 2);
                    int last = Math.Min(count - 1, i + neighbours / 2);
                    double average = speeds.Skip(first).Take(last - first + 1).Average();
                    smoothed[i] = Math.Min(speeds[i], average);
                    largestChange = Math.Max(largestChange, speeds[i] - smoothed[i]);
                }
                speeds = smoothed;
                if (largestChange <= step)
                {
                    break;
                }
            }
            return speeds;
        }

        private static double Distance(double[] from, double[] to)
        {
            return Math.Sqrt(Math.Pow(to[0] - from[0], 2) + Math.Pow(to[1] - from[1], 2) + Math.Pow(to[2] - from[2], 2));
        }
    }
}
