/*
 * Fixed-width text fields. Each field keeps RawText exactly Size characters long, padded with
 * spaces or cut down, and each typed subclass converts its Value to and from that text. Writers
 * read RawText, while the subclass getters read Text, which drops the trailing padding.
 */
using System;
using ERP.Domain.Utilities.String;

namespace CyroNor.VelbeNor.In.Classes.PlainText;

public abstract class PlainTextField
{
    private const Char paddingChar = ' ';

    public int Size { get; private set; }

    /// <summary>
    /// Null until Text is first set, so a field that was never given a value has a null RawText.
    /// </summary>
    private String _rawText;
    public String RawText
    {
        get { return _rawText; }
    }

    protected String Text
    {
        get
        {
            return _rawText.TrimEnd(paddingChar);
        }
        // Null becomes empty, so a cleared field is stored as Size spaces. PadRight only
        // lengthens, so keeping the width at Size depends on Truncate.
        set
        {
            if (value == null)
                value = string.Empty;

            _rawText = value.Truncate(Size).PadRight(Size, paddingChar);
        }
    }

    public PlainTextField(int size)
    {
        Size = size;
    }
}

public class StringPlainTextField : PlainTextField
{
    public String Value
    {
        get { return Text; }
        set { Text = value; }
    }

    public StringPlainTextField(int size) : base(size)
    { }
}

public class IntPlainTextField : PlainTextField
{
    public int? Value
    {
        // Empty text gives null. Text that does not parse gives 0, the value TryParse leaves in
        // result. With Size 5, the value 42 is stored as "42   " and read back as 42.
        get

        {
            if (!String.IsNullOrEmpty(Text))
            {
                int result;
                int.TryParse(Text, out result);
                return result;
            }

            return null;
        }
        set
        {
            if (value.HasValue)
                Text = value.Value.ToString();
            else
                Text = null;
        }
    }

    public IntPlainTextField(int size) : base(size)
    { }
}

public class DatePlainTextField : PlainTextField
{
    public DateTime Value
    {
        // Reads ddMMyyyy from positions 0-1, 2-3 and 4-7, so Size must be at least 8 or Substring
        // throws. A day or month that does not parse stays 0, and then the DateTime constructor
        // throws.
        get
        {
            int day; int.TryParse(Text.Substring(0, 2), out day);
            int month; int.TryParse(Text.Substring(2, 2), out month);
            int year; int.TryParse(Text.Substring(4, 4), out year);

            return new DateTime(year, month, day);
        }
        set
        {
            Text = String.Format("{0:00}{1:00}{2:0000}", value.Day, value.Month, value.Year);
        }
    }

    public DatePlainTextField(int size) : base(size)
    { }
}

public class TimePlainTextField : PlainTextField
{
    public DateTime Value
    {
        // Reads HHmm and places it on the date part of DateTime.MinValue. The setter drops
        // seconds, so 09:07:45 comes back as 09:07.
        get
        {
            int hour; int.TryParse(Text.Substring(0, 2), out hour);
            int min; int.TryParse(Text.Substring(2, 2), out min);

            return new DateTime(1, 1, 1, hour, min, 0);
        }
        set
        {
            Text = String.Format("{0:00}{1:00}", value.Hour, value.Minute);
        }
    }

    public TimePlainTextField(int size) : base(size)
    { }
}
