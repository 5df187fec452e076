// The start program: builds the Logo and Game scenes as Unity would, then plays an input script.
using System.IO;

Startup.Boot();
TextReader input = args.Length > 0 ? new StreamReader(args[0]) : System.Console.In;
Script.Play(input);
return 0;
