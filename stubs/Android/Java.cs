// Stand-in for the Java classes that Xamarin.Android binds (Java.Lang, Java.IO, Java.Util, Java.Net),
// limited to what the app calls. Files are plain files of this machine.
using System;
using System.Globalization;

namespace Java.Lang
{
    public interface ICharSequence { }

    /// <summary>Root of the bound Java types; strings and ints convert to it as in Xamarin.</summary>
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here; in Xamarin.Android, disposing releases the object's reference to its
        /// Java peer.
        /// </summary>
        public virtual void Dispose() { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
    }

    public class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }

    /// <summary>A boxed int (a view tag); Convert.ToInt32 reads it back.</summary>
    internal sealed class Integer : Object, IConvertible
    {
        readonly int _value;
        public Integer(int value) { _value = value; }
        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
        IConvertible V => _value;
        public TypeCode GetTypeCode() => TypeCode.Int32;
        public bool ToBoolean(IFormatProvider p) => V.ToBoolean(p);
        public byte ToByte(IFormatProvider p) => V.ToByte(p);
        public char ToChar(IFormatProvider p) => V.ToChar(p);
        public DateTime ToDateTime(IFormatProvider p) => V.ToDateTime(p);
        public decimal ToDecimal(IFormatProvider p) => V.ToDecimal(p);
        public double ToDouble(IFormatProvider p) => V.ToDouble(p);
        public short ToInt16(IFormatProvider p) => V.ToInt16(p);
        public int ToInt32(IFormatProvider p) => _value;
        public long ToInt64(IFormatProvider p) => _value;
        public sbyte ToSByte(IFormatProvider p) => V.ToSByte(p);
        public float ToSingle(IFormatProvider p) => V.ToSingle(p);
        public string ToString(IFormatProvider p) => _value.ToString(p);
        public object ToType(Type t, IFormatProvider p) => V.ToType(t, p);
        public ushort ToUInt16(IFormatProvider p) => V.ToUInt16(p);
        public uint ToUInt32(IFormatProvider p) => V.ToUInt32(p);
        public ulong ToUInt64(IFormatProvider p) => V.ToUInt64(p);
    }

    /// <summary>Base of the Java exceptions.</summary>
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string _path;
        public File(string path) { _path = path; }
        public File(File parent, string child) { _path = System.IO.Path.Combine(parent._path, child); }

        public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/'));
        public string Path => _path;
        public string AbsolutePath => System.IO.Path.GetFullPath(_path);
        /// <summary>
        /// Same as the absolute path here; Java's canonical path also resolves symbolic links.
        /// </summary>
        public string CanonicalPath => AbsolutePath;
        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);
        public bool Mkdirs()
        {
            if (Exists()) return false;
            System.IO.Directory.CreateDirectory(_path);
            return true;
        }
        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.WriteAllBytes(_path, new byte[0]);
            return true;
        }
        /// <summary>
        /// Changes no permission here and only reports whether the file exists; Java sets the read
        /// permission and reports whether that worked.
        /// </summary>
        public bool SetReadable(bool readable) => Exists();
        public override string ToString() => _path;
    }

    public class InputStream : Java.Lang.Object
    {
        internal System.IO.Stream Stream;
        /// <summary>Bytes read, or -1 at the end.</summary>
        public int Read(byte[] buffer)
        {
            int n = Stream.Read(buffer, 0, buffer.Length);
            return n == 0 ? -1 : n;
        }
        public void Close() => Stream.Dispose();
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(File file) { Stream = System.IO.File.OpenRead(file.Path); }
    }

    public class OutputStream : Java.Lang.Object
    {
        internal System.IO.Stream Stream;
        public void Write(byte[] buffer, int offset, int count) => Stream.Write(buffer, offset, count);
        public void Close() => Stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string path) { Stream = System.IO.File.Create(path); }
        public FileOutputStream(File file) : this(file.Path) { }
        public void Write(byte[] buffer) => Stream.Write(buffer, 0, buffer.Length);
    }

    public class RandomAccessFile : Java.Lang.Object
    {
        readonly System.IO.FileStream _stream;
        /// <summary>
        /// The mode is ignored and the file is opened read-only, so "rw" neither creates the file
        /// nor allows writing, as it does in Java.
        /// </summary>
        public RandomAccessFile(File file, string mode) { _stream = System.IO.File.OpenRead(file.Path); }
        public long Length() => _stream.Length;
        public void ReadFully(byte[] buffer)
        {
            _stream.ReadExactly(buffer, 0, buffer.Length);
        }
        public void Close() => _stream.Dispose();
    }

    public class IOException : Java.Lang.Throwable
    {
        public IOException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, DayOfWeek = 7, HourOfDay = 11, Minute = 12 }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default => new TimeZone();
    }

    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();
    }

    /// <summary>A date and time; months count from 0 and days of the week from 1 (Sunday).</summary>
    public abstract class Calendar : Java.Lang.Object
    {
        internal DateTime Time;

        /// <summary>
        /// Both overloads ignore their argument and take the machine's local time, unlike Java,
        /// which uses the given time zone or locale.
        /// </summary>
        public static Calendar GetInstance(TimeZone zone) => new GregorianCalendar(DateTime.Now);
        public static Calendar GetInstance(Locale locale) => new GregorianCalendar(DateTime.Now);

        public int Get(CalendarField field) => field switch
        {
            CalendarField.Year => Time.Year,
            CalendarField.Month => Time.Month - 1,
            CalendarField.DayOfMonth => Time.Day,
            CalendarField.DayOfWeek => (int)Time.DayOfWeek + 1,
            CalendarField.HourOfDay => Time.Hour,
            CalendarField.Minute => Time.Minute,
            _ => throw new ArgumentException("field " + field)
        };
    }

    public class GregorianCalendar : Calendar
    {
        internal GregorianCalendar(DateTime time) { Time = time; }

        /// <summary>Lenient: a day past the month's end rolls into the next month.</summary>
        public GregorianCalendar(int year, int month, int dayOfMonth)
        {
            Time = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
        }

        public bool IsLeapYear(int year) => DateTime.IsLeapYear(year);
    }
}

namespace Java.Net
{
    // Imported by the app, nothing of it used; the type only makes the namespace exist.
    internal static class NamespaceMarker { }
}
