// Stand-in for XCharts (XCharts.Runtime): a line chart that keeps its series and axes, and saves a
// plain picture of its lines as PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace XCharts.Runtime
{
    public class MainComponent { }

    public class Axis : MainComponent
    {
        public double interval { get; set; }
        public double max { get; set; }
    }

    public class XAxis : Axis { }

    public class YAxis : Axis { }

    public class SerieData
    {
        public List<double> data { get; } = new List<double>();
    }

    public class Serie
    {
        public List<SerieData> data { get; } = new List<SerieData>();
        public int dataCount => data.Count;

        public SerieData AddXYData(double x, double y)
        {
            var serieData = new SerieData();
            serieData.data.Add(x);
            serieData.data.Add(y);
            data.Add(serieData);
            return serieData;
        }
    }

    public class Line : Serie { }

    public class BaseChart : MonoBehaviour
    {
        private const int Width = 640, Height = 320;
        private readonly List<Serie> _series = new List<Serie>();
        private readonly List<MainComponent> _components = new List<MainComponent>();

        public List<Serie> series => _series;

        public T AddSerie<T>() where T : Serie, new()
        {
            var serie = new T();
            _series.Add(serie);
            return serie;
        }

        public T AddChartComponent<T>() where T : MainComponent, new()
        {
            var component = new T();
            _components.Add(component);
            return component;
        }

        public T GetChartComponent<T>(int index = 0) where T : MainComponent
        {
            return _components.OfType<T>().ElementAtOrDefault(index);
        }

        /// <summary>A folder as path saves &lt;folder&gt;/&lt;chart name&gt;.png; another path is the file itself.</summary>
        public bool SaveAsImage(string imageType, string path)
        {
            if (Directory.Exists(path)) path = Path.Combine(path, name + "." + imageType);
            // The picture holds only the series lines on white, scaled to the data's own range,
            // with the axes' interval and max unused. Even-numbered series are drawn red and odd
            // ones blue, and the method returns true whenever the file is written.
            var rgb = Enumerable.Repeat((byte)255, Width * Height * 3).ToArray();
            var points = _series.SelectMany(s => s.data).Where(d => d.data.Count > 1).ToList();
            if (points.Count > 0)
            {
                double minX = points.Min(d => d.data[0]), maxX = points.Max(d => d.data[0]);
                double minY = points.Min(d => d.data[1]), maxY = points.Max(d => d.data[1]);
                for (int s = 0; s < _series.Count; s++)
                {
                    var serie = _series[s].data;
                    for (int i = 1; i < serie.Count; i++)
                    {
                        DrawLine(rgb, Scale(serie[i - 1].data[0], minX, maxX, Width), Height - 1 - Scale(serie[i - 1].data[1], minY, maxY, Height),
                            Scale(serie[i].data[0], minX, maxX, Width), Height - 1 - Scale(serie[i].data[1], minY, maxY, Height), s);
                    }
                }
            }
            File.WriteAllBytes(path, Texture2D.EncodePng(rgb, Width, Height));
            return true;
        }

        private static int Scale(double value, double min, double max, int size)
        {
            return max > min ? (int)Math.Round((value - min) / (max - min) * (size - 1)) : size / 2;
        }

        private static void DrawLine(byte[] rgb, int x0, int y0, int x1, int y1, int colour)
        {
            int steps = Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0));
            for (int i = 0; i <= steps; i++)
            {
                int x = steps == 0 ? x0 : x0 + (x1 - x0) * i / steps;
                int y = steps == 0 ? y0 : y0 + (y1 - y0) * i / steps;
                int at = (y * Width + x) * 3;
                rgb[at] = (byte)(colour % 2 == 0 ? 200 : 0);
                rgb[at + 1] = 0;
                rgb[at + 2] = (byte)(colour % 2 == 0 ? 0 : 200);
            }
        }
    }

    public class LineChart : BaseChart { }
}
