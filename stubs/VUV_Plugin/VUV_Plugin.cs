// Stand-in for the vendor's VUV_Plugin data-access library, which can't be had.
// It reads a plain text file, tab-separated, one record a line, numbers in the invariant culture:
//   wavelengths<TAB>120<TAB>122.5<TAB>125    once: the wavelengths in nm, ascending, evenly spaced
//   filter<TAB>Low<TAB>120<TAB>125           zero or more: a filter's name, then its range in nm
//   0.5<TAB>0.1<TAB>0.2<TAB>0.3              one line a scan: retention time, then one absorbance a wavelength
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VUV_Plugin
{
    /// <summary>
    /// The handle of an open data file.
    /// </summary>
    public class VUV_Plugin
    {
        internal float[] _wavelengths;
        internal List<string> _filterNames = new List<string>();
        internal List<float[]> _filterRanges = new List<float[]>();
        internal List<double> _retentionTimes = new List<double>();
        internal List<float[]> _absorbances = new List<float[]>();
    }

    public static class VUV
    {
        public static void Open_File(string fileName, ref VUV_Plugin data)
        {
            VUV_Plugin file = new VUV_Plugin();
            foreach (string line in File.ReadLines(fileName))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] fields = line.Split('\t');
                if (fields[0] == "wavelengths")
                {
                    file._wavelengths = parseFloats(fields, 1);
                }
                else if (fields[0] == "filter")
                {
                    file._filterNames.Add(fields[1]);
                    file._filterRanges.Add(parseFloats(fields, 2));
                }
                else
                {
                    float[] abs = parseFloats(fields, 1);
                    if (file._wavelengths == null || abs.Length != file._wavelengths.Length)
                        throw new InvalidDataException("Scan before the wavelengths or of another length: " + line);
                    file._retentionTimes.Add(double.Parse(fields[0], CultureInfo.InvariantCulture));
                    file._absorbances.Add(abs);
                }
            }
            if (file._wavelengths == null)
                throw new InvalidDataException("No wavelengths in " + fileName);
            data = file;
        }

        public static void Close_File(VUV_Plugin data)
        {
            data._absorbances.Clear();
        }

        public static void Get_Retention_Times(VUV_Plugin data, ref double[] times)
        {
            times = data._retentionTimes.ToArray();
        }

        public static void Get_Wavelengths(VUV_Plugin data, float stepSize, ref float[] wavelengths)
        {
            float[] own = data._wavelengths;
            if (stepSize <= 0)
            {
                wavelengths = (float[])own.Clone();
                return;
            }
            int count = (int)Math.Floor((own[own.Length - 1] - own[0]) / stepSize + 1e-4) + 1;
            wavelengths = new float[count];
            for (int i = 0; i < count; i++)
                wavelengths[i] = own[0] + i * stepSize;
        }

        public static void Get_ABS_From_Scan_Number_2D(VUV_Plugin data, uint scan, float stepSize, uint count, ref float[,] values)
        {
            float[] wavelengths = null;
            Get_Wavelengths(data, stepSize, ref wavelengths);
            values = new float[count, wavelengths.Length];
            for (int i = 0; i < count; i++)
            {
                float[] abs = data._absorbances[(int)scan + i];
                for (int j = 0; j < wavelengths.Length; j++)
                    values[i, j] = interpolate(data._wavelengths, abs, wavelengths[j]);
            }
        }

        public static void Get_Filter_Names_Str(VUV_Plugin data, out string names)
        {
            names = string.Join("\t", data._filterNames);
        }

        public static void Get_Filter_ABS(VUV_Plugin data, string filterName, ref float[] values)
        {
            int filter = data._filterNames.IndexOf(filterName);
            if (filter < 0)
                throw new ArgumentException("No filter named " + filterName);
            float[] range = data._filterRanges[filter];
            values = new float[data._absorbances.Count];
            for (int i = 0; i < values.Length; i++)
            {
                float[] abs = data._absorbances[i];
                values[i] = Enumerable.Range(0, abs.Length)
                    .Where(j => data._wavelengths[j] >= range[0] && data._wavelengths[j] <= range[1])
                    .Select(j => abs[j]).DefaultIfEmpty(float.NaN).Average();
            }
        }

        private static float[] parseFloats(string[] fields, int start)
        {
            return fields.Skip(start).Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
        }

        // absorbance at the wavelength, linearly interpolated between the file's wavelengths
        private static float interpolate(float[] wavelengths, float[] abs, float wavelength)
        {
            int i = Array.BinarySearch(wavelengths, wavelength);
            if (i >= 0)
                return abs[i];
            i = Math.Min(Math.Max(~i, 1), wavelengths.Length - 1);
            float t = (wavelength - wavelengths[i - 1]) / (wavelengths[i] - wavelengths[i - 1]);
            return abs[i - 1] + t * (abs[i] - abs[i - 1]);
        }
    }
}
