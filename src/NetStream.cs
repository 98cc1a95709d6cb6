/*
 * A byte buffer for network messages, with one cursor shared by writing and reading and counted
 * from after the 4-byte length header. Writes go in at the cursor and grow Data and Size as
 * needed. Reads rebuild values by type, so they must ask for the same types in the same order they
 * were written. A stream read back after writing needs Seek(0) first.
 */
using System;
using System.Collections;
using System.Text;

/// <summary>
/// A message buffer. Data holds the payload length (4 bytes) followed by the payload, so a new
/// stream is the empty heartbeat frame. Values are written and read in order: ints, uints and
/// enums as 4 little-endian bytes; strings (UTF-8), lists and dictionaries after their length.
/// </summary>
public class NetStream
{
    /// <summary>
    /// Offset into the payload; Data is indexed at 4 + position.
    /// </summary>
    private int position;

    public NetStream()
    {
        // Four zero bytes: a header saying the payload is empty.
        Data = new byte[4];
    }

    public byte[] Data { get; private set; }

    /// <summary>
    /// The payload length, without the 4 bytes of the length itself.
    /// </summary>
    public int Size { get; private set; }

    /// <summary>
    /// Moves the cursor to a position in the payload.
    /// </summary>
    public void Seek(int position)
    {
        this.position = position;
    }

    public void Resize(int size)
    {
        // Grows to at least double. An int written to a new stream needs 8 bytes, and Max(8, 4*2)
        // gives 8; a following 4-byte length then needs 12 and gets Max(12, 16) = 16.
        if (Data.Length < size + 4)
        {
            byte[] data = Data;
            Array.Resize(ref data, Math.Max(size + 4, data.Length * 2));
            Data = data;
        }

        Size = size;
        // The header is rewritten on every resize, so it always equals Size.
        BitConverter.GetBytes(size).CopyTo(Data, 0);
    }

    public void Write<T>(T value)
    {
        Write(typeof(T), value);
    }

    public void Read<T>(out T value)
    {
        value = (T)Read(typeof(T));
    }

    private void Write(Type type, object value)
    {
        if (type == typeof(int) || type.IsEnum)
        {
            // Enums go out as their int value; Read turns them back with Enum.ToObject.
            WriteBytes(BitConverter.GetBytes(Convert.ToInt32(value)));
        }
        else if (type == typeof(uint))
        {
            WriteBytes(BitConverter.GetBytes((uint)value));
        }
        else if (type == typeof(string))
        {
            // A null string is sent as empty and reads back as ""; the length written counts
            // bytes, not characters.
            byte[] bytes = Encoding.UTF8.GetBytes((string)value ?? "");
            Write(bytes.Length);
            WriteBytes(bytes);
        }
        else if (type == typeof(DeviceInfo))
        {
            DeviceInfo deviceInfo = (DeviceInfo)value;
            Write(deviceInfo.deviceUniqueIdentifier);
            Write(deviceInfo.deviceModel);
            Write(deviceInfo.operatingSystem);
        }
        else if (typeof(IList).IsAssignableFrom(type))
        {
            IList list = (IList)value;
            Write(list.Count);
            // Each item is written with the list's first generic argument, not its runtime type.
            foreach (object item in list)
                Write(type.GetGenericArguments()[0], item);
        }
        else
        {
            // Any other type is taken as a generic dictionary, with each entry written key first,
            // then value.
            IDictionary dictionary = (IDictionary)value;
            Write(dictionary.Count);
            foreach (DictionaryEntry entry in dictionary)
            {
                Write(type.GetGenericArguments()[0], entry.Key);
                Write(type.GetGenericArguments()[1], entry.Value);
            }
        }
    }

    private object Read(Type type)
    {
        if (type == typeof(int) || type.IsEnum)
        {
            int value = BitConverter.ToInt32(Data, 4 + position);
            position += 4;
            return type.IsEnum ? Enum.ToObject(type, value) : value;
        }
        else if (type == typeof(uint))
        {
            uint value = BitConverter.ToUInt32(Data, 4 + position);
            position += 4;
            return value;
        }
        else if (type == typeof(string))
        {
            int length;
            Read(out length);
            string value = Encoding.UTF8.GetString(Data, 4 + position, length);
            position += length;
            return value;
        }
        else if (type == typeof(DeviceInfo))
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            Read(out deviceInfo.deviceUniqueIdentifier);
            Read(out deviceInfo.deviceModel);
            Read(out deviceInfo.operatingSystem);
            return deviceInfo;
        }
        else if (typeof(IList).IsAssignableFrom(type))
        {
            IList list = (IList)Activator.CreateInstance(type);
            int count;
            Read(out count);
            for (int i = 0; i < count; i++)
                list.Add(Read(type.GetGenericArguments()[0]));
            return list;
        }
        else
        {
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
            int count;
            Read(out count);
            for (int i = 0; i < count; i++)
                dictionary.Add(Read(type.GetGenericArguments()[0]), Read(type.GetGenericArguments()[1]));
            return dictionary;
        }
    }

    private void WriteBytes(byte[] bytes)
    {
        // Size grows only when a write passes its end; overwriting after a Seek back keeps the
        // length.
        if (position + bytes.Length > Size) Resize(position + bytes.Length);
        bytes.CopyTo(Data, 4 + position);
        position += bytes.Length;
    }
}
