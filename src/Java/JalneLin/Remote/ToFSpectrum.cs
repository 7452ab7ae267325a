/*
 * A spectrum on a time-of-flight axis that mirrors MassSpectrum. The axis is either an explicit
 * array or, in compacted form, a start and an interval. Size, serialization and value access
 * branch on which form is in use, and DefaultSpectralSample tags compacted instances as
 * COMPACTED_TOF.
 */
using System;

namespace JalneLin.Remote
{
    public class ToFSpectrum : Spectrum
    {
        /// <summary>
        /// Null means the axis is given by _tofStart and _tofInterval, which otherwise stay NaN
        /// unless the copy constructor sets them.
        /// </summary>
        private object _tof;
        private double _tofStart = double.NaN;
        private double _tofInterval = double.NaN;

        public ToFSpectrum(object tof, object intensity, bool direct) : base(intensity, direct)
        {
            _tof = direct ? tof : copy(tof);
        }

        /// <summary>
        /// Leaves _tof null, so isCompacted reports true and serialization writes the two doubles
        /// in place of an axis array.
        /// </summary>
        public ToFSpectrum(double tofStart, double tofInterval, object intensity, bool direct) : base(intensity, direct)
        {
            _tofStart = tofStart;
            _tofInterval = tofInterval;
        }

        public ToFSpectrum(ToFSpectrum ts) : base(ts._intensity, false)
        {
            _tof = (ts._tof == null)?null:copy(ts._tof);
            _tofStart = ts._tofStart;
            _tofInterval = ts._tofInterval;
        }

        public double getTofStart()
        {
            return _tofStart;
        }

        public double getTofInterval()
        {
            return _tofInterval;
        }

        public bool isCompacted()
        {
            return _tof == null;
        }

        /// <summary>
        /// Compacted form needs 16 bytes for start and interval plus the intensities; 10 int
        /// intensities give 16 + 40 = 56 bytes.
        /// </summary>
        public override int spectrumSizeInBytes()
        {
            return (isCompacted()) ? 16 + sizeInBytes(_intensity) : sizeInBytes(_tof) + sizeInBytes(_intensity);
        }

        /// <summary>
        /// Layout is the start and interval as eight-byte doubles, or every axis value, followed by
        /// the intensities; the offset past the end is returned.
        /// </summary>
        public override int writeSpectrumAsBytes(int startOffset, byte[] array)
        {
            byte[] tmp;
            if (isCompacted())
            {
                tmp = EventHandlerUtil.doubleToBytes(_tofStart);
                Array.Copy(tmp, 0, array, startOffset, 8);
                startOffset += 8;
                tmp = EventHandlerUtil.doubleToBytes(_tofInterval);
                Array.Copy(tmp, 0, array, startOffset, 8);
                startOffset += 8;
            }
            else
            {
                startOffset = writeArray(_tof, startOffset, array);
            }
            return writeArray(_intensity, startOffset, array);
        }

        /// <summary>
        /// In compacted form the value is start plus index times interval; start 1000, interval 2
        /// and index 3 give 1006.
        /// </summary>
        public double getTofAtIndex(int index)
        {
            if (_tof == null)
            {
                return _tofStart + (index * _tofInterval);
            }
            else if (_tof is int[])
            {
                return ((int[]) _tof)[index];
            }
            else if (_tof is float[])
            {
                return ((float[]) _tof)[index];
            }
            else if (_tof is double[])
            {
                return ((double[]) _tof)[index];
            }
            else if (_tof is short[])
            {
                return ((short[]) _tof)[index];
            }
            else
            {
                // Any other array type returns 0; no exception is raised here.
                return 0; // Error
            }
        }

        /// <summary>
        /// The compacted form expands to a double array with one entry per intensity point; an
        /// explicit axis is returned as a copy.
        /// </summary>
        public object getTofArray()
        {
            object res;
            if (isCompacted())
            {
                int size = this.size();
                res = new double[size];
                for (int i = 0; i < size; i++)
                {
                    double tmp = _tofStart + (_tofInterval * i);
                    ((double[]) res)[i] = tmp;
                }
            }
            else
            {
                res = copy(_tof);
            }
            return res;
        }
    }

}
