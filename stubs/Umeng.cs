// Stand-in for the Umeng analytics SDK, written from the game's calls: each call prints one line.
using System;

namespace Umeng
{
    public class Analytics
    {
        public static void Event(string eventId) { Console.WriteLine("[umeng] Analytics.Event " + eventId); }
        public static void Event(string eventId, string label) { Console.WriteLine("[umeng] Analytics.Event " + eventId + " " + label); }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level) { Console.WriteLine("[umeng] GA.StartLevel " + level); }
        public static void FinishLevel(string level) { Console.WriteLine("[umeng] GA.FinishLevel " + level); }
        public static void FailLevel(string level) { Console.WriteLine("[umeng] GA.FailLevel " + level); }
        public static void Use(string item, int amount, double price) { Console.WriteLine("[umeng] GA.Use " + item + " " + amount + " " + price); }
    }
}
