/*
 * Serves numeric constants from four typed tables that are read once from an embedded manifest
 * resource, and also deserializes arrays from byte buffers. The first call to any getter runs the
 * nested class's static constructor. That constructor builds the resource name with XorToString,
 * opens the resource through StreamHelper.WrapStream and fills the tables. After that, values are
 * looked up by index for the rest of the process.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

internal sealed class ArrayResources
{
    /// <summary>
    /// Singleton holding the loaded tables; every table is filled in the constructor before
    /// Instance is assigned.
    /// </summary>
    private class ResourceTables
    {
        private static readonly ArrayResources.StringProvider resourceNameProvider;

        internal static readonly ArrayResources.ResourceTables Instance;

        internal int[] IntValues;

        internal long[] LongValues;

        internal float[] FloatValues;

        internal double[] DoubleValues;

        static ResourceTables()
        {
            // The provider must be set before Instance is built, because the private constructor
            // calls it; swapping these two lines would invoke a null delegate.
            ResourceTables.resourceNameProvider = new ArrayResources.StringProvider(ArrayResources.XorToString);
            ResourceTables.Instance = new ArrayResources.ResourceTables();
        }

        private ResourceTables()
        {
            System.IO.Stream stream = StreamHelper.WrapStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceTables.resourceNameProvider()));
            this.LoadTables(stream);
        }

        private void LoadTables(System.IO.Stream fa)
        {
            int num2;
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fa);

            // Each section starts with a masked count; a count of zero or less leaves that table
            // null, so the matching getter throws NullReferenceException.
            num2 = (binaryReader.ReadInt32() ^ 172250248);
            if (num2 > 0)
            {
                this.IntValues = new int[num2];
                // Pre-decrement fills from the end: with a count of 3 the reads land at indexes 2,
                // 1, 0, so the stream stores each table back to front.
                while ((num2 = num2 - 1) >= 0)
                {
                    this.IntValues[num2] = (binaryReader.ReadInt32() ^ 1298661145);
                }
            }

            num2 = (binaryReader.ReadInt32() ^ 1841399634);
            if (num2 > 0)
            {
                this.LongValues = new long[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.LongValues[num2] = (binaryReader.ReadInt64() ^ 1862667504L);
                }
            }

            // Float and double entries are read raw, unlike the masked int and long entries; the
            // four sections must appear in this order in the stream.
            num2 = (binaryReader.ReadInt32() ^ 316942185);
            if (num2 > 0)
            {
                this.FloatValues = new float[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.FloatValues[num2] = binaryReader.ReadSingle();
                }
            }

            num2 = (binaryReader.ReadInt32() ^ 1557966028);
            if (num2 > 0)
            {
                this.DoubleValues = new double[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.DoubleValues[num2] = binaryReader.ReadDouble();
                }
            }
        }

        internal static Array DeserializeBinary(byte[] es)
        {
            MemoryStream memoryStream = new MemoryStream(es);
            BinaryFormatter formatter = new BinaryFormatter();
            Stream serializationStream = StreamHelper.WrapStream(memoryStream);
            try
            {
                // The cast throws InvalidCastException if the deserialized object is not an array.
                return (Array)formatter.Deserialize(serializationStream);
            }
            finally
            {
                if (serializationStream != null)
                {
                    ((IDisposable)serializationStream).Dispose();
                }
            }
        }
    }

    private delegate string StringProvider();

    /// <summary>
    /// The index must lie within the loaded table, or IndexOutOfRangeException is raised.
    /// </summary>
    public static int GetIntAt(int index)
    {
        return ArrayResources.ResourceTables.Instance.IntValues[index];
    }

    public static long GetLongAt(int index)
    {
        return ArrayResources.ResourceTables.Instance.LongValues[index];
    }

    public static float GetFloatAt(int index)
    {
        return ArrayResources.ResourceTables.Instance.FloatValues[index];
    }

    public static double GetDoubleAt(int index)
    {
        return ArrayResources.ResourceTables.Instance.DoubleValues[index];
    }

    public static Array DeserializeArray(byte[] data)
    {
        return ArrayResources.ResourceTables.DeserializeBinary(data);
    }

    public static string XorToString()
    {
        char[] array = "ñïÖ×".ToCharArray();
        int num = array.Length;
        // Each char is XORed with the same key, walking from the last character to the first.
        while ((num = num - 1) >= 0)
        {
            array[num] = (char)(array[num] ^ 152);
        }
        return new string(array);
    }
}
