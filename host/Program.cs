// The example host: does the engine's part of starting the game. It builds the scenes in code, starts "Title",
// and reads commands, one a line, from standard input or from the file given as the argument.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader lInput = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var lHost = new Host(Console.Out) { Paced = true };
        lHost.Start();
        string lLine;
        while (!lHost.IsQuit && (lLine = lInput.ReadLine()) != null) lHost.Execute(lLine);
        if (!lHost.IsQuit) lHost.Execute("quit");
        return 0;
    }
}
