// Stand-in for Android's android.os.Parcel and android.os.Bundle on the device: values marshalled in write order into
// a byte buffer (little-endian, 4-byte aligned, strings as UTF-16), binders and other live objects in a side table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;

namespace AndroidDevice
{
    [JavaClass("android.os.Parcel")]
    internal class JavaParcel
    {
        const int EX_SECURITY = -1;
        const int VAL_NULL = -1, VAL_STRING = 0, VAL_INTEGER = 1, VAL_OBJECT = 4, VAL_LIST = 11;

        readonly MemoryStream data = new MemoryStream();
        readonly List<object> objects = new List<object>();

        public static JavaParcel obtain()
        {
            // Each call gives a new parcel. Android's obtain hands out pooled parcels, and recycle
            // returns them to that pool.
            return new JavaParcel();
        }

        public void recycle()
        {
            data.SetLength(0);
            objects.Clear();
        }

        internal void setDataPosition(int position)
        {
            data.Position = position;
        }

        // What the other process receives of a transaction: the same bytes and objects.
        internal JavaParcel copy()
        {
            JavaParcel parcel = new JavaParcel();
            data.WriteTo(parcel.data);
            parcel.objects.AddRange(objects);
            return parcel;
        }

        public void writeInt(int value)
        {
            data.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public void writeLong(long value)
        {
            data.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void writeString(string value)
        {
            if (value == null) {
                writeInt(-1);
                return;
            }
            writeInt(value.Length);
            byte[] chars = Encoding.Unicode.GetBytes(value + "\0");
            data.Write(chars, 0, chars.Length);
            while (data.Position % 4 != 0) data.WriteByte(0);
        }

        public void writeInterfaceToken(string interfaceName)
        {
            writeInt(0); // the caller's strict mode policy
            writeString(interfaceName);
        }

        public void writeStrongBinder(JavaBinder binder)
        {
            writeObject(binder);
        }

        public void writeNoException()
        {
            writeInt(0);
        }

        internal void writeException(SecurityException e)
        {
            writeInt(EX_SECURITY);
            writeString(e.Message);
        }

        internal void writeValue(object value)
        {
            JavaList list = value as JavaList;
            if (value == null) {
                writeInt(VAL_NULL);
            } else if (value is string) {
                writeInt(VAL_STRING);
                writeString((string)value);
            } else if (value is int) {
                writeInt(VAL_INTEGER);
                writeInt((int)value);
            } else if (list != null) {
                writeInt(VAL_LIST);
                writeInt(list.Count);
                foreach (object item in list) writeValue(item);
            } else {
                // Any other value goes into the object table by reference. Android's writeValue
                // instead flattens a Parcelable into the bytes and throws for a type it cannot
                // marshal.
                writeInt(VAL_OBJECT);
                writeObject(value);
            }
        }

        void writeObject(object value)
        {
            if (value == null) {
                writeInt(-1);
                return;
            }
            objects.Add(value);
            writeInt(objects.Count - 1);
        }

        // Reads past the end give 0 or null, as on the device.
        byte[] read(int count)
        {
            byte[] bytes = new byte[count];
            return data.Read(bytes, 0, count) == count ? bytes : null;
        }

        public int readInt()
        {
            byte[] bytes = read(4);
            return bytes == null ? 0 : BitConverter.ToInt32(bytes, 0);
        }

        public long readLong()
        {
            byte[] bytes = read(8);
            return bytes == null ? 0 : BitConverter.ToInt64(bytes, 0);
        }

        public string readString()
        {
            int length = readInt();
            if (length < 0 || length * 2L + 2 > data.Length - data.Position) return null;
            byte[] chars = read(length * 2 + 2);
            data.Position = (data.Position + 3) & ~3L;
            return Encoding.Unicode.GetString(chars, 0, length * 2);
        }

        public void enforceInterface(string interfaceName)
        {
            readInt();
            if (readString() != interfaceName) throw new SecurityException("Binder invocation to an incorrect interface");
        }

        public JavaBinder readStrongBinder()
        {
            return readObject() as JavaBinder;
        }

        // Rethrows the exception the other side wrote in place of its answer.
        public void readException()
        {
            int code = readInt();
            if (code == 0) return;
            string message = readString();
            if (code == EX_SECURITY) throw new SecurityException(message);
            // Only EX_SECURITY gets its own exception type here. Android's Parcel also turns codes
            // such as illegal-argument, null-pointer and illegal-state into those exceptions, and
            // throws a RuntimeException for an unknown code.
            throw new InvalidOperationException("Unknown exception code: " + code + " msg " + message);
        }

        internal object readValue()
        {
            switch (readInt()) {
            case VAL_STRING:
                return readString();
            case VAL_INTEGER:
                return readInt();
            case VAL_LIST:
                JavaList list = new JavaList();
                int count = readInt();
                for (int i = 0; i < count && data.Position < data.Length; i++) list.Add(readValue());
                return list;
            case VAL_OBJECT:
                return readObject();
            }
            return null;
        }

        object readObject()
        {
            int index = readInt();
            return index >= 0 && index < objects.Count ? objects[index] : null;
        }
    }

    [JavaClass("android.os.Bundle")]
    internal class JavaBundle
    {
        internal readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public void putInt(string key, int value)
        {
            map[key] = value;
        }

        public void putString(string key, string value)
        {
            map[key] = value;
        }

        public void putStringArrayList(string key, JavaList value)
        {
            map[key] = value;
        }

        public void putParcelable(string key, object value)
        {
            map[key] = value;
        }

        object get(string key)
        {
            object value;
            map.TryGetValue(key, out value);
            return value;
        }

        public int getInt(string key)
        {
            object value = get(key);
            return value is int ? (int)value : 0;
        }

        public string getString(string key)
        {
            return get(key) as string;
        }

        public JavaList getStringArrayList(string key)
        {
            return get(key) as JavaList;
        }

        public object getParcelable(string key)
        {
            return get(key);
        }

        public bool containsKey(string key)
        {
            return map.ContainsKey(key);
        }

        public void writeToParcel(JavaParcel dest, int flags)
        {
            dest.writeInt(map.Count);
            foreach (KeyValuePair<string, object> entry in map) {
                dest.writeString(entry.Key);
                dest.writeValue(entry.Value);
            }
        }

        public void readFromParcel(JavaParcel source)
        {
            map.Clear();
            int count = source.readInt();
            for (int i = 0; i < count; i++) {
                string key = source.readString();
                if (key == null) break;
                map[key] = source.readValue();
            }
        }
    }
}
