/*
 * Base for spectra whose intensities are held as an untyped int, double, float or short array. It
 * supplies type-switched helpers for count, byte size, serialization, copying and value access
 * that subclasses reuse for their own axis arrays. Any other array type makes these helpers throw
 * NotSupportedException. Subclasses define the full byte size and the layout written.
 */
using System;

namespace JalneLin.Remote
{
    public abstract class Spectrum
    {
        /// <summary>
        /// The runtime type of the array decides how every helper reads and writes it.
        /// </summary>
        protected object _intensity;

        /// <summary>
        /// When direct is true, the caller's array is kept and later changes to it show through;
        /// otherwise a copy of the same type is stored.
        /// </summary>
        protected Spectrum(object intensity, bool direct)
        {
            _intensity = direct ? intensity : copy(intensity);
        }

        /// <summary>
        /// The point count of the spectrum, which subclasses also use as the length of an axis
        /// expanded from a start and an interval.
        /// </summary>
        public int size()
        {
            if (_intensity is int[])
            {
                return ((int[]) _intensity).Length;
            }
            else if (_intensity is double[])
            {
                return ((double[]) _intensity).Length;
            }
            else if (_intensity is float[])
            {
                return ((float[]) _intensity).Length;
            }
            else if (_intensity is short[])
            {
                return ((short[]) _intensity).Length;
            }
            else
            {
                throw new System.NotSupportedException("Object was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
        }

        /// <summary>
        /// Element sizes are 4 for int and float, 8 for double and 2 for short; for example, 100
        /// shorts need 200 bytes.
        /// </summary>
        protected int sizeInBytes(object array)
        {
            int length;
            int dataSizeOfObject;

            if (array is int[])
            {
                length = ((int[]) array).Length;
                dataSizeOfObject = 4;
            }
            else if (array is double[])
            {
                length = ((double[]) array).Length;
                dataSizeOfObject = 8;
            }
            else if (array is float[])
            {
                length = ((float[]) array).Length;
                dataSizeOfObject = 4;
            }
            else if (array is short[])
            {
                length = ((short[]) array).Length;
                dataSizeOfObject = 2;
            }
            else
            {
                throw new System.NotSupportedException("Object was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
            return length * dataSizeOfObject;
        }

        /// <summary>
        /// Writes each element through the EventHandlerUtil converter for its type and returns the
        /// offset after the last byte. The destination must already hold sizeInBytes bytes from
        /// startOffset onward.
        /// </summary>
        protected int writeArray(object array, int startOffset, byte[] destination)
        {
            int length;
            byte[] tmp;
            if (array is int[])
            {
                length = ((int[]) array).Length;
                for (int i = 0; i < length; ++i)
                {
                    tmp = EventHandlerUtil.intToBytes(((int[]) array)[i]);
                    Array.Copy(tmp, 0, destination, startOffset, 4);
                    startOffset += 4;
                }
            }
            else if (array is double[])
            {
                length = ((double[]) array).Length;
                for (int i = 0; i < length; ++i)
                {
                    tmp = EventHandlerUtil.doubleToBytes(((double[]) array)[i]);
                    Array.Copy(tmp, 0, destination, startOffset, 8);
                    startOffset += 8;
                }
            }
            else if (array is float[])
            {
                length = ((float[]) array).Length;
                for (int i = 0; i < length; i++)
                {
                    tmp = EventHandlerUtil.floatToBytes(((float[]) array)[i]);
                    Array.Copy(tmp, 0, destination, startOffset, 4);
                    startOffset += 4;
                }
            }
            else if (array is short[])
            {
                length = ((short[]) array).Length;
                for (int i = 0; i < length; ++i)
                {
                    tmp = EventHandlerUtil.shortToBytes(((short[]) array)[i]);
                    Array.Copy(tmp, 0, destination, startOffset, 2);
                    startOffset += 2;
                }
            }
            else
            {
                throw new System.NotSupportedException("Object was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
            return startOffset;
        }

        /// <summary>
        /// Returns a new array of the same element type and length with the same values; null or
        /// any other type throws NotSupportedException.
        /// </summary>
        protected object copy(object array)
        {
            object ret = null;
            int length = 0;
            if (array is int[])
            {
                length = ((int[]) array).Length;
                ret = new int[length];
                Array.Copy((int[]) array, 0, (int[]) ret, 0, length);
            }
            else if (array is double[])
            {
                length = ((double[]) array).Length;
                ret = new double[length];
                Array.Copy((double[]) array, 0, (double[]) ret, 0, length);
            }
            else if (array is float[])
            {
                length = ((float[]) array).Length;
                ret = new float[length];
                Array.Copy((float[]) array, 0, (float[]) ret, 0, length);
            }
            else if (array is short[])
            {
                length = ((short[]) array).Length;
                ret = new short[length];
                Array.Copy((short[]) array, 0, (short[]) ret, 0, length);
            }
            else
            {
                throw new System.NotSupportedException("Object was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
            return ret;
        }

        /// <summary>
        /// Widens the stored value to double whatever its element type.
        /// </summary>
        public double getIntensityAtIndex(int index)
        {
            if (_intensity is int[])
            {
                return ((int[]) _intensity)[index];
            }
            else if (_intensity is float[])
            {
                return ((float[]) _intensity)[index];
            }
            else if (_intensity is double[])
            {
                return ((double[]) _intensity)[index];
            }
            else if (_intensity is short[])
            {
                return ((short[]) _intensity)[index];
            }
            else
            {
                throw new System.NotSupportedException("Intensity was of an unsupported type! Only int, double, float and short arrays are supported!");
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored intensities through the result.
        /// </summary>
        public object getIntensityArray()
        {
            return copy(_intensity);
        }

        public abstract int spectrumSizeInBytes();

        public abstract int writeSpectrumAsBytes(int startOffset, byte[] array);
    }
}
