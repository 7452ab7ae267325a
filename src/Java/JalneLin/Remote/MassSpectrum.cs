/*
 * A spectrum whose m/z axis is either an explicit numeric array or, in compacted form, a start
 * value and an interval. Size, serialization and value access all branch on which of these forms
 * is in use. The two-double form needs 16 bytes whatever the number of points.
 */
using System;

namespace JalneLin.Remote
{
    public class MassSpectrum : Spectrum
    {
        /// <summary>
        /// Null marks the compacted form; _mzStart and _mzInterval keep the value NaN unless the
        /// start/interval constructor or the copy constructor sets them.
        /// </summary>
        private object _mz;
        private double _mzStart = double.NaN;
        private double _mzInterval = double.NaN;

        /// <summary>
        /// If direct is false and mz is null, copy throws NotSupportedException; if direct is true,
        /// a null mz leaves the spectrum compacted with a NaN start and interval.
        /// </summary>
        public MassSpectrum(object mz, object intensity, bool direct) : base(intensity, direct)
        {
            _mz = direct ? mz : copy(mz);
        }

        public MassSpectrum(double mzStart, double mzInterval, object intensity, bool direct) : base(intensity, direct)
        {
            _mzStart = mzStart;
            _mzInterval = mzInterval;
        }

        /// <summary>
        /// Copies the intensity array and any explicit m/z array, so the new spectrum shares no
        /// arrays with the original.
        /// </summary>
        public MassSpectrum(MassSpectrum ms) : base(ms._intensity, false)
        {
            _mz = (ms._mz == null)?null:copy(ms._mz);
            _mzStart = ms._mzStart;
            _mzInterval = ms._mzInterval;
        }

        public double getMzStart()
        {
            return _mzStart;
        }

        public double getMzInterval()
        {
            return _mzInterval;
        }

        public bool isCompacted()
        {
            return _mz == null;
        }

        /// <summary>
        /// For example, 50 double intensities take 16 + 400 = 416 bytes in compacted form, while 50
        /// float m/z values with 50 float intensities take 200 + 200 = 400 bytes.
        /// </summary>
        public override int spectrumSizeInBytes()
        {
            return (isCompacted()) ? 16 + sizeInBytes(_intensity) : sizeInBytes(_mz) + sizeInBytes(_intensity);
        }

        /// <summary>
        /// Writes either the start and interval as two eight-byte doubles or every m/z value, then
        /// the intensities, and returns the offset just past the last byte written.
        /// </summary>
        public override int writeSpectrumAsBytes(int startOffset, byte[] array)
        {
            byte[] tmp;
            if (isCompacted())
            {
                tmp = EventHandlerUtil.doubleToBytes(_mzStart);
                Array.Copy(tmp, 0, array, startOffset, 8);
                startOffset += 8;
                tmp = EventHandlerUtil.doubleToBytes(_mzInterval);
                Array.Copy(tmp, 0, array, startOffset, 8);
                startOffset += 8;
            }
            else
            {
                startOffset = writeArray(_mz, startOffset, array);
            }
            return writeArray(_intensity, startOffset, array);
        }

        public double getMZAtIndex(int index)
        {
            if (_mz == null)
            {
                // Computed as start plus index times interval; for example, start 200, interval
                // 0.5 and index 4 give 202.
                return _mzStart + (index * _mzInterval);
            }
            else if (_mz is int[])
            {
                return ((int[]) _mz)[index];
            }
            else if (_mz is float[])
            {
                return ((float[]) _mz)[index];
            }
            else if (_mz is double[])
            {
                return ((double[]) _mz)[index];
            }
            else if (_mz is short[])
            {
                return ((short[]) _mz)[index];
            }
            else
            {
                throw new System.NotSupportedException("MZ array was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
        }

        /// <summary>
        /// The compacted form expands to a double array with one entry per intensity point; an
        /// explicit axis is returned as a copy in its own element type.
        /// </summary>
        public object getMZArray()
        {
            object res;
            if (isCompacted())
            {
                int size = this.size();
                res = new double[size];
                for (int i = 0; i < size; i++)
                {
                    double tmp = _mzStart + (_mzInterval * i);
                    ((double[]) res)[i] = tmp;
                }
            }
            else
            {
                res = copy(_mz);
            }
            return res;
        }
    }

}
