/*
 * Converts strings, scalars and arrays into byte arrays for event replies. Scalars go through
 * BitConverter, so byte order is the machine's own (see BitConverter.IsLittleEndian). Each array
 * method concatenates its elements' bytes in index order. The string and array methods return null
 * for null input, which onGetEvent in AbstractPluginDataIO turns into an empty reply with
 * NULL_ERR_CODE.
 */
using System;
using System.Text;

/// <summary>
/// Utility class for handling events
/// </summary>
public static class EventHandlerUtil
{
    #region String methods
    public static Byte[] stringToBytes(String value)
    {
        if (value == null)
        {
            return null;
        }
        // Encodes as UTF-8 with no byte order mark. An empty string yields a zero-length array,
        // not null.
        return new UTF8Encoding().GetBytes(value);
    }
    #endregion

    #region Boolean methods
    public static Byte[] booleanToBytes(Boolean value)
    {
        // Yields a single byte: 1 for true, 0 for false.
        return BitConverter.GetBytes(value);
    }
    #endregion

    #region Integer methods
    public static Byte[] intToBytes(Int32 value)
    {
        return BitConverter.GetBytes(value);
    }
    #endregion

    #region Double methods

    public static Byte[] doubleToBytes(Double value)
    {
        return BitConverter.GetBytes(value);
    }


    public static Byte[] floatToBytes(Single value)
    {
        return BitConverter.GetBytes(value);
    }
    #endregion

    #region Short methods
    public static Byte[] shortToBytes(Int16 value)
    {
        return BitConverter.GetBytes(value);
    }
    #endregion

    #region Array methods
    public static Byte[] doubleArrayToBytes(Double[] array)
    {
        if (array == null)
        {
            return null;
        }

        // Each element takes eight bytes, with element i at offset 8*i. For example, three doubles
        // give 24 bytes, and an empty array gives an empty result.
        Byte[] ret = new Byte[array.Length * 8];
        Byte[] buffer = new Byte[8];
        int bufferIndex = 0;

        for (int i = 0; i < array.Length; i++)
        {
            buffer = BitConverter.GetBytes(array[i]);
            for (int j = 0; j < 8; j++)
            {
                ret[bufferIndex++] = buffer[j];
            }
        }

        return ret;
    }

    public static Byte[] floatArrayToBytes(Single[] array)
    {
        if (array == null)
        {
            return null;
        }

        // Each float takes four bytes, laid out the same way as in doubleArrayToBytes.
        Byte[] ret = new Byte[array.Length * 4];
        Byte[] buffer = new Byte[4];
        int bufferIndex = 0;

        for (int i = 0; i < array.Length; i++)
        {
            buffer = BitConverter.GetBytes(array[i]);
            for (int j = 0; j < 4; j++)
            {
                ret[bufferIndex++] = buffer[j];
            }
        }

        return ret;
    }

    public static Byte[] intArrayToBytes(Int32[] array)
    {
        if (array == null)
        {
            return null;
        }

        // Each int takes four bytes, with element i at offset 4*i.
        Byte[] ret = new Byte[array.Length * 4];
        Byte[] buffer = new Byte[4];
        int bufferIndex = 0;

        for (int i = 0; i < array.Length; i++)
        {
            buffer = BitConverter.GetBytes(array[i]);
            for (int j = 0; j < 4; j++)
            {
                ret[bufferIndex++] = buffer[j];
            }
        }

        return ret;
    }
    #endregion
}
