/*
 * Writes records of fixed-width fields as text lines. Each record is the RawText of its fields
 * joined end to end, followed by a newline, and is appended to the file, which is created if it
 * does not exist. Errors are printed to the console and reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CyroNor.VelbeNor.In.Classes.PlainText;

public class PlainTextFile
{
    /// <summary>
    /// The row layout follows the dictionary's enumeration order; the int keys are not used for
    /// sorting.
    /// </summary>
    protected Dictionary<int, PlainTextField> fields;

    public PlainTextFile()
    {
        fields = new Dictionary<int, PlainTextField>();
    }

    public static bool WriteAll(string path, List<PlainTextFile> plainTextFiles)
    {
        try
        {
            // All rows are built in memory before the file is opened, so a failure while building
            // them writes nothing.
            StringBuilder st = new StringBuilder();

            foreach (PlainTextFile plainTextFile in plainTextFiles)
            {
                foreach (var kvp in plainTextFile.fields)
                {
                    st.Append(kvp.Value.RawText);
                }

                st.AppendLine();
            }

            // Both branches write UTF-8 without a byte order mark, and appending keeps the earlier
            // lines in the file.
            if (File.Exists(path))
            {
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.Write(st.ToString());
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.Write(st.ToString());
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return false;
        }
    }

    /// <summary>
    /// Produces the same single line that WriteAll produces for one record.
    /// </summary>
    public bool Write(string path)
    {

        try
        {
            StringBuilder st = new StringBuilder();

            foreach (var kvp in fields)
            {
                st.Append(kvp.Value.RawText);
            }

            st.AppendLine();

            if (File.Exists(path))
            {
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.Write(st.ToString());
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.Write(st.ToString());
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return false;
        }

    }

    public bool Read(string path)
    {
        return false;
    }
}
