using System;
using System.Text;
using System.IO;

/// <summary>
/// Contains  utilitiy methods for printing information to the standard output.
/// </summary>
internal class SystemOut
{

    // ==========
    // Constructors
    // ==========
    public SystemOut()
    {
    }

    // ==========
    // Static Methods
    // ==========

    public static bool Quiet;

    /// <summary>
    /// Prints the string to the standard output.
    /// </summary>
    /// <param name="s"> the string to print. </param>
    public static void print(string s)
    {
        // Quiet silences print and println only. The tagged output methods always write.
        if (!Quiet)
        {
            System.Console.Write(s);
        }
    }

    /// <summary>
    /// Prints the string to the standard output.
    /// The new-line character is appended to the end of the string.
    /// </summary>
    /// <param name="s"> the string to print. </param>
    public static void println(string s)
    {
        if (!Quiet)
        {
            System.Console.WriteLine(s);
        }
    }

    /// <summary>
    /// Prints out the new-line character.
    /// </summary>
    public static void println()
    {
        if (!Quiet)
        {
            System.Console.WriteLine();
        }
    }

    /// <summary>
    /// Prints the specified port number.
    /// </summary>
    /// <param name="port"> value to print. </param>
    public static void printPortNumber(int port)
    {
        // Tagged with the element name. Port 5000, for example, prints
        // <PORTNUMBER>5000</PORTNUMBER>.
        printElement(System.Console.Out, CONSOLE_ELEMENT.PORTNUMBER, port + "");
    }

    /// <summary>
    /// Prints out the program's executable path (not full path of the data).
    /// </summary>
    public static void printExePath()
    {
        string[] args = System.Environment.GetCommandLineArgs();
        String str = args[0]; // first argument is always the path to the program exe
        printElement(System.Console.Out, CONSOLE_ELEMENT.EXEPATH, str);
    }

    /// <summary>
    /// Prints out the specified exception.
    /// </summary>
    /// <param name="e"> Exception object to print. </param>
    public static void printException(Exception e)
    {
        // Goes to standard error, not standard output.
        printElement(System.Console.Error, CONSOLE_ELEMENT.EXCEPTION, e.ToString());
    }

    // ==========
    // Private Methods
    // ==========


    private static void printElement(TextWriter writer, CONSOLE_ELEMENT element, string str)
    {
        StringBuilder ss = new StringBuilder();
        // The tag text is the enum member name, so renaming a member changes the printed tag.
        ss.Append("<" + element + ">");
        ss.Append(str);
        ss.Append("</" + element + ">");
        writer.WriteLine(ss.ToString());
    }

    // ==========
    // Enums
    // ==========

    private enum CONSOLE_ELEMENT
    {
        EXCEPTION,
        PORTNUMBER,
        EXEPATH,
    }

} // end SystemOut class
